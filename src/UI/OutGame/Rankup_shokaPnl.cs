/*
 * Shows a single level-up result with old and new level and old and new score bonus. Create caches
 * the four number labels under "Lv_up/status_base" and sets the two caption labels. The caller
 * writes the numbers through SetLevel and SetScoreBonus, and Show plays the dimming overlay and a
 * sound effect.
 */
using UnityEngine;

using brivovio;

namespace UI.OutGame
{
    /// <summary>
    /// レベルアップ報酬画面
    /// </summary>
    public class Rankup_shokaPnl : PanelBase
    {
        private UILabel _oldLevel;
        private UILabel _newLevel;

        private UILabel _oldScoreBonus;
        private UILabel _newScoreBonus;

        /// <summary>
        /// Panel depth; the overlay is placed one below it.
        /// </summary>
        private int _depth;
	    /// <summary>
	    /// 生成
	    /// </summary>
	    /// <param name="go">Root Object</param>
	    override public void Create(GameObject go)
	    {
		    base.Create(go);
            GameObject lvUpObj = TBmonoBehaviour.SearchAssignPass(_panel.transform, "Lv_up");
            GameObject statusObj = TBmonoBehaviour.SearchAssignPass(lvUpObj.transform, "status_base");
            GameObject lvObj = TBmonoBehaviour.SearchAssignPass(statusObj.transform, "Lv");
            _oldLevel = TBmonoBehaviour.SearchAssignPass<UILabel>(lvObj.transform, "Txt_num_old_01");
            _newLevel = TBmonoBehaviour.SearchAssignPass<UILabel>(lvObj.transform, "Txt_num_new_01");
            GameObject scoreObj = TBmonoBehaviour.SearchAssignPass(statusObj.transform, "score_bonus");
            _oldScoreBonus = TBmonoBehaviour.SearchAssignPass<UILabel>(scoreObj.transform, "Txt_num_old_02");
            _newScoreBonus = TBmonoBehaviour.SearchAssignPass<UILabel>(scoreObj.transform, "Txt_num_new_02");
            // Read once at Create, so later depth changes are not picked up.
            _depth = _panel.GetComponent<UIPanel>().depth;
            OutGameMessage.setMsgData(statusObj, "Lv/Txt_index_01", 1901);
            OutGameMessage.setMsgData(statusObj, "score_bonus/Txt_index_02", 1511);
    }
        override public void Destroy()
        {
            base.Destroy();
        }
        /// <summary>
        /// 表示
        /// </summary>
        /// <param name="hide">非表示フラグ</param>
        override public void Show(bool hide = false, int option = 0)
        {
            // The option value is passed through to the base panel.
            base.Show(hide,option);
            if(!hide)
            {
                // The overlay sits one depth below this panel, behind it.
                UIDialogManager.Instance.HalfBlackPlayInAnime(_depth - 1);

                TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE((int)ResouceManager.SE_LABEL.SUCCESS_RANK_UP);
            }
            else
            {
                UIDialogManager.Instance.HalfBlackPlayOutAnime();
            }
        }
        /// <summary>
        /// Writes only the label text and does no table lookup; the caller supplies final values.
        /// </summary>
        public void SetLevel(int oldNum, int newNum)
        {
            this._oldLevel.text = oldNum.ToString();
            this._newLevel.text = newNum.ToString();
        }
        /// <summary>
        /// Like SetLevel, it only writes the given numbers as text.
        /// </summary>
        public void SetScoreBonus(int oldNum, int newNum)
        {
            this._oldScoreBonus.text = oldNum.ToString();
            this._newScoreBonus.text = newNum.ToString();
        }
    }
}
