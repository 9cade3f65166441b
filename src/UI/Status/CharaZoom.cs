/*
 * Wraps a status-screen object and its child named "chara", and hides the object as soon as it is
 * built. TouchBegan records where touch 0 starts. TouchMoved pans the child's local position by a
 * tenth of the drag from that start point. The pan is clamped to horizontal and vertical bounds
 * that grow with the child's local scale, so it only has room to move once it is scaled above 1.
 */
using UnityEngine;

namespace UI.Status
{
    public class CharaZoom
    {
        private const float SCREEN_MAX_WIDTH = 300f;

        private const float SCREEN_MIN_WIDTH = -300f;

        private const float SCREEN_MAX_HEIGHT = 900f;

        private const float SCREEN_MIN_HEIGHT = -900f;

        private GameObject _go;

        private Vector3 _touchPosition;

        private GameObject _character;

        private BoxCollider _test;

        public GameObject gameObject
        {
            get
            {
                return _go;
            }
        }
        /// <summary>
        /// Finds the "chara" child that TouchMoved pans, then starts hidden so nothing shows until
        /// SetActive(true) is called.
        /// </summary>
        public CharaZoom(GameObject teras_go)
        {
            _go = teras_go;
            _character = brivovio.TBmonoBehaviour.SearchAssignPass(_go.transform, "chara");
            SetActive(false);
        }
        public void Update()
        {
        }

        /// <summary>
        /// After this _go is null, so SetActive on the same instance would fail; treat Destroy as
        /// the last call.
        /// </summary>
        public void Destroy()
        {
            GameObject.Destroy( _go );
            _go = null;
        }

        /// <summary>
        /// Active状態切り替え
        /// </summary>
        /// <param name="active"></param>
        public void SetActive( bool active )
        {
            _go.SetActive( active );
        }

        private void TouchBegan()
        {
            Vector2 position = new Vector2();

            // The anchor changes only when GetBeganPosition reports a position for touch 0;
            // otherwise the previous anchor stays.
            if ( brivovio.TBinput.GetBeganPosition( 0 , ref position ) )
            {
                _touchPosition = new Vector3( position.x , position.y , 0.0f );
            }
        }

        private void TouchMoved()
        {
            Vector2 position = new Vector2();
            Vector2 move_value = new Vector2();
            Vector3 now_position = new Vector3(); 
            if ( brivovio.TBinput.GetMovePosition( 0 , ref position ) )
            {
                // TouchMoved never updates the anchor, so the offset is always measured from the
                // touch start; e.g. anchor x 200 and finger at 300 give move_value.x -100, which
                // adds 10 to x on each call.
                move_value.x = _touchPosition.x - position.x;
                move_value.y = _touchPosition.y - position.y;

                now_position.x = _character.transform.localPosition.x - move_value.x * 0.1f;
                now_position.y = _character.transform.localPosition.y - move_value.y * 0.1f;
                now_position.z = _character.transform.localPosition.z;

                // Bounds scale with zoom: at localScale.x 1.5 the x position is held within ±150,
                // and at 1.0 within 0, so an unscaled character cannot pan sideways.
                if ( now_position.x > ( _character.transform.localScale.x - 1.0f ) * SCREEN_MAX_WIDTH )
                {
                    now_position.x = ( _character.transform.localScale.x - 1.0f ) * SCREEN_MAX_WIDTH;
                }
                else if ( now_position.x < ( _character.transform.localScale.x - 1.0f ) * SCREEN_MIN_WIDTH )
                {
                	now_position.x = ( _character.transform.localScale.x - 1.0f ) * SCREEN_MIN_WIDTH;
                }

                // Same rule vertically with ±900 per unit of extra scale; e.g. localScale.y 1.2
                // allows y between -180 and 180.
                if ( now_position.y > ( _character.transform.localScale.y - 1.0f ) * SCREEN_MAX_HEIGHT )
                {
                    now_position.y = ( _character.transform.localScale.y - 1.0f ) * SCREEN_MAX_HEIGHT;
                }
                else if ( now_position.y < ( _character.transform.localScale.y - 1.0f ) * SCREEN_MIN_HEIGHT )
                {
                    now_position.y = ( _character.transform.localScale.y - 1.0f ) * SCREEN_MIN_HEIGHT;
                }
                
                _character.transform.localPosition = now_position;
            }
        }

        private void TouchEnd()
        {
        }
    }
}
