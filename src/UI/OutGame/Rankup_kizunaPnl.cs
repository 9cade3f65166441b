/*
 * Builds a panel that lists characters whose level went up, with one row per CharaData showing old
 * and new level and old and new score bonus. SetCharaList reuses the grid's "Lv_up_01" row for the
 * first entry, clones it for each further entry, and wraps every row in a CharaLevelUp that caches
 * its widgets. In the InGame flow a row is filled at once. In the Nursing flow a TaskWorker
 * coroutine first loads the character's mini atlas bundle and fills the row once the bundle
 * reports loaded. Show then plays the row tweens, a sound effect and one random character's voice;
 * hiding hands AssetBundleListUnLoad to the base panel's user callback so those bundles are
 * released.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using brivovio;
using UnityEngine;

namespace UI.OutGame
{

    public class Rankup_kizunaPnl : PanelBase
    {
        
        /// <summary>
        /// Chooses how SetCharaList fills each row: InGame fills it immediately, Nursing loads the
        /// atlas bundle first.
        /// </summary>
        public enum FlowState
        {
            InGame = 0,
            Nursing,

        }
        /// <summary>
        /// Input record for one row; every field starts at zero until the caller sets it.
        /// </summary>
        public class CharaData
        {
            public int charId;
            public int oldLevel;
            public int newLevel;
            public int oldScoreBonus;
            public int newScoreBonus;

            public CharaData()
            {
                charId = 0;
                oldLevel = 0;
                newLevel = 0;
                oldScoreBonus = 0;
                newScoreBonus = 0;
            }
        }

        /// <summary>
        /// Wraps one row GameObject, caches its child widgets, and remembers which atlas bundle it
        /// loaded so it can release that bundle later.
        /// </summary>
        private class CharaLevelUp
        {
            private GameObject _go;
            private UISprite _charaIcon;
            private UISprite _chara_name;
            private UILabel _oldLevel;
            private UILabel _newLevel;
            private UILabel _oldScoreBonus;
            private UILabel _newScoreBonus;
            private int _charId;
            private int _assetBundleId;
            /// <summary>
            /// True only between a finished AssetBundleLoad and the next AssetBundleUnLoad; it
            /// keeps unload from touching a bundle this row never finished loading.
            /// </summary>
            private bool _assetLoadFlg;
            /// <summary>
            /// Cloned rows are copies of the template, so the same child paths resolve in every
            /// row.
            /// </summary>
            public CharaLevelUp(GameObject go)
            {
                _go = go;
                GameObject charaScreenObj = TBmonoBehaviour.SearchAssignPass(_go.transform, "chara_base");
                _charaIcon = TBmonoBehaviour.SearchAssignPass<UISprite>(charaScreenObj.transform, "chara_icon");
                GameObject fukiName = TBmonoBehaviour.SearchAssignPass(charaScreenObj.transform, "fukidashi");
                _chara_name = TBmonoBehaviour.SearchAssignPass<UISprite>(fukiName.transform, "chara_name");
                GameObject statusObj = TBmonoBehaviour.SearchAssignPass(_go.transform, "status_base");
                GameObject lvObj = TBmonoBehaviour.SearchAssignPass(statusObj.transform, "Lv");
                _oldLevel = TBmonoBehaviour.SearchAssignPass<UILabel>(lvObj.transform, "Txt_num_old_01");
                _newLevel = TBmonoBehaviour.SearchAssignPass<UILabel>(lvObj.transform, "Txt_num_new_01");
                GameObject scoreObj = TBmonoBehaviour.SearchAssignPass(statusObj.transform, "score_bonus");
                _oldScoreBonus = TBmonoBehaviour.SearchAssignPass<UILabel>(scoreObj.transform, "Txt_num_old_02");
                _newScoreBonus = TBmonoBehaviour.SearchAssignPass<UILabel>(scoreObj.transform, "Txt_num_new_02");
                _charId = 0;
                _assetBundleId = 0;
                _assetLoadFlg = false;
            }
            /// <summary>
            /// _charId is stored before loading starts, so PlayVoice already works while the bundle
            /// is still loading.
            /// </summary>
            public void StartLoadTask(CharaData data)
            {
                _charId = data.charId;
                TBsingleton<TaskWorker>.Instance.AddTask(AssetBundleLoad(data), false);
            }
            public IEnumerator AssetBundleLoad(CharaData data)
            {
                // This is the same atlas id that SetCharaData looks up again when it assigns the
                // icon atlas.
                int assetBundleId = brivovio.TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_miniAtlas(data.charId);
                brivovio.TBsingleton<AssetBundleFileManager>.Instance.Load(assetBundleId);

                int errorno = 0;
                // Polls once per end of frame until the bundle manager reports this id as loaded.
                while(!brivovio.TBsingleton<AssetBundleFileManager>.Instance.IsLoaded2(assetBundleId, out errorno))
                {
                    yield return TBUnityUtility.WaitForEndOfFrame;
                }
                // The id and flag are recorded only after loading completes, so an unload call
                // that comes earlier does nothing for this row.
                _assetLoadFlg = true;
                _assetBundleId = assetBundleId;
                SetCharaData(data);

            }
            /// <summary>
            /// Clearing the flag and id makes a second call a no-op.
            /// </summary>
            public void AssetBundleUnLoad()
            {
                if(_assetLoadFlg)
                {
                    brivovio.TBsingleton<AssetBundleFileManager>.Instance.Unload(_assetBundleId);
                    _assetLoadFlg = false;
                    _assetBundleId = 0;
                }
            }
            public void SetCharaData(CharaData data)
            {
                // キャラ顔アイコン
                int miniAtlId = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_miniAtlas(data.charId);
                this._charaIcon.atlas = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(miniAtlId, false).GetComponent<UIAtlas>();
                this._charaIcon.spriteName = SpriteNameUtility.GetMiniCharaFace01SpName(data.charId);

                // ラベル指定
                int word = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_word_id(data.charId);
                this._chara_name.spriteName = TBsingleton<TBDBManager>.Instance._wordParamAccessor.get_sprite_name(word);
                this._oldLevel.text = data.oldLevel.ToString();
                this._newLevel.text = data.newLevel.ToString();
                // Both indices default to row 0, so a level that never matches a table row shows
                // row 0's bonus.
                int oldBonusIndex = 0;
                int newBonusIndex = 0;
                // Maps each level to its row in the experience table. Example: old level 3, new
                // level 5, and rows 0..9 holding levels 1..10: level 3 matches row 2, level 5
                // matches row 4, and at row 5 (level 6) both levels are below, so the scan stops.
                for(int i = 0; i < TBsingleton<TBDBManager>.Instance._characterExpTableAccessor.GetSize(); i++)
                {
                    var level = TBsingleton<TBDBManager>.Instance._characterExpTableAccessor.get_level(i);
                    if(data.oldLevel == level)
                    {
                        oldBonusIndex = i;
                    }
                    if(data.newLevel == level)
                    {
                        newBonusIndex = i;
                    }
                    // The scan stops once the current row's level is above both levels; a level
                    // that appears twice before that point uses its later row.
                    if(data.oldLevel < level && data.newLevel < level)
                    {
                        break;
                    }
                }
                this._oldScoreBonus.text = TBsingleton<TBDBManager>.Instance._characterExpTableAccessor.get_scoreBonus(oldBonusIndex).ToString();
                this._newScoreBonus.text = TBsingleton<TBDBManager>.Instance._characterExpTableAccessor.get_scoreBonus(newBonusIndex).ToString();
                // The row is activated only after every widget is filled, which in the Nursing
                // flow happens when the load finishes.
                _go.SetActive(true);
                _charId = data.charId;
            }
            public void PlayVoice()
            {
                int charVoiceId = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_voiceTable(_charId);
                // The integer overload of Random.Range excludes its upper bound, so this picks 0,
                // 1 or 2 among the character's level-up voices.
                int level = UnityEngine.Random.Range(0, 3);
                int levelVoiceId = TBsingleton<TBDBManager>.Instance._characterVoiceAccessor.get_levelUps(charVoiceId, level);

                TBsingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(levelVoiceId);
            }
            /// <summary>
            /// Restarts every tween in the row whose tweenGroup equals the given AnimeType value;
            /// each is enabled and reset before it plays forward.
            /// </summary>
            public void PlayAnime(AnimeType type)
            {

                UITweener[] tweens = _go.GetComponentsInChildren<UITweener>();
                for(int i = 0; i < tweens.Length; i++)
                {
                    if(tweens[i].tweenGroup == (int)type)
                    {
                        tweens[i].enabled = true;
                        tweens[i].ResetToBeginning();
                        tweens[i].PlayForward();
                    }
                }
            }
        }
        /// <summary>
        /// Holds a wrapper for every row, including the template row.
        /// </summary>
        private List<CharaLevelUp> _charaDataList;
        /// <summary>
        /// Holds only the clones, so Clear destroys those but leaves the template row in the grid.
        /// </summary>
        private List<GameObject> _createObjectList;

        private UIGrid _grid;
        /// <summary>
        /// Panel depth; the half-black overlay is placed one below it so it sits behind the panel.
        /// </summary>
        private int _depth;
        override public void Create(GameObject go)
        {
            base.Create(go);

            _charaDataList = new List<CharaLevelUp>();
            _createObjectList = new List<GameObject>();

            _grid = TBmonoBehaviour.SearchAssignPass<UIGrid>(_panel.transform, "Grid");

            _depth = _panel.GetComponent<UIPanel>().depth;
            GameObject statusObj = TBmonoBehaviour.SearchAssignPass(_panel.transform, "Grid/Lv_up_01/status_base");
            // These labels are set on the template row only; rows cloned later in SetCharaList
            // copy the template.
            OutGameMessage.setMsgData(statusObj, "Lv/Txt_index_01", 1512);
            OutGameMessage.setMsgData(statusObj, "score_bonus/Txt_index_02", 1933);

        }
        override public void Destroy()
        {
            // Clones are destroyed before the base panel tears down.
            Clear();
            base.Destroy();
        }
        private void Clear()
        {
            // Both lists are null until Create runs, hence the checks.
            if(_charaDataList != null)
            {
                _charaDataList.Clear();
            }
            if(_createObjectList != null)
            {
                for(int i = 0; i < _createObjectList.Count; i++)
                {
                    UnityEngine.Object.Destroy(_createObjectList[i]);
                    _createObjectList[i] = null;
                }
                _createObjectList.Clear();
            }
        }
        /// <summary>
        /// 表示
        /// </summary>
        /// <param name="hide">非表示フラグ</param>
        override public void Show(bool hide = false, int option = 0)
        {
            base.Show(hide);
            if(!hide)
            {
                // The Loop tweens are started first and the In tweens after them, on every row.
                for(int i = 0; i < _charaDataList.Count; i++)
                {
                    _charaDataList[i].PlayAnime(AnimeType.Loop);
                    _charaDataList[i].PlayAnime(AnimeType.In);
                }
                UIDialogManager.Instance.HalfBlackPlayInAnime(_depth - 1);

                TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE((int)ResouceManager.SE_LABEL.USER_RANK_UP);

                // The upper bound is exclusive, so this is a valid row index whenever the list has
                // rows.
                int charaRand = UnityEngine.Random.Range(0, _charaDataList.Count);
                _charaDataList[charaRand].PlayVoice();
                // Repositioning comes after the clones from SetCharaList have been parented, so
                // every row gets laid out.
                _grid.Reposition();
            }
            else
            {
                for(int i = 0; i < _charaDataList.Count; i++)
                {
                    _charaDataList[i].PlayAnime(AnimeType.Out);
                }
                UIDialogManager.Instance.HalfBlackPlayOutAnime();
                // Gives AssetBundleListUnLoad to the base panel's user callback rather than
                // releasing the bundles here.
                SetUserCallback(null, AssetBundleListUnLoad);
            }
        }
        /// <summary>
        /// Rebuilds all rows. Example: three entries give the template plus two clones, with two
        /// objects in _createObjectList and three wrappers in _charaDataList.
        /// </summary>
        public void SetCharaList(List<CharaData> dataList, FlowState state)
        {
            Clear();
            GameObject origin = TBmonoBehaviour.SearchAssignPass(_grid.transform, "Lv_up_01");
            for(int i = 0; i < dataList.Count; i++)
            {
                GameObject target = origin;
                if(0 != i)
                {
                    target = (GameObject)GameObject.Instantiate(origin);
                    // Passing false keeps the clone's local transform, so the grid lays it out
                    // like the template.
                    target.transform.SetParent(_grid.transform, false);
                    _createObjectList.Add(target);
                }
                CharaLevelUp data = new CharaLevelUp(target);
                // A state other than these two still adds a wrapper, but its row is left unfilled.
                if(state == FlowState.InGame)
                {
                    data.SetCharaData(dataList[i]);
                }
                else if(state == FlowState.Nursing)
                {
                    data.StartLoadTask(dataList[i]);
                }
                _charaDataList.Add(data);
            }
        }
        /// <summary>
        /// Rows whose bundle is already released, or never finished loading, are skipped by
        /// AssetBundleUnLoad itself.
        /// </summary>
        public void AssetBundleListUnLoad()
        {
            for(int i = 0; i < _charaDataList.Count; i++)
            {
                _charaDataList[i].AssetBundleUnLoad();
            }
        }
    }
}
