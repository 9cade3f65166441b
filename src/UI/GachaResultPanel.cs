//-----------------------------------------------
// @file   : GachaResultPanel.cs
// @desc   : ガチャ結果画面
//-----------------------------------------------

using System.Collections.Generic;

using UI;
using UI.Equip;


using OutGame.Gacha;

namespace UI
{             
    /// <summary>
    /// ガチャ結果画面ステートクラス.
    /// </summary>
    public class GachaResultPanel : PanelBase
    {
        public enum State
        {
            INIT,
            STANDBY,
            WAIT,
            MENU,

            ACTING_START,
            ACTING_JIZOU,
            ACTING_JIZOU_WAIT,
            ACTING_WAITTAP_INIT,
            ACTING_WAIT_TAP,
            ACTING_OPEN_CARD,
            ACTING_OPENCARD_WAITOPEN,
            ACTING_WAIT_TAP2,
            ACTING_CLOSE_CARD,
            ACTING_NEXTCARD,
            ACTING_OPENCARD_DONE,
            ACTING_PREVIEW_CARD,
            ACTING_PREVIEW_CARD_WAIT,
            ACTING_ALLSHOW_START,
            ACTING_ASK_MORE,
            ACTING_ONEMORE_START_FADEOUT,
            ACTING_ONEMORE_WAIT_FADEOUT,
            ACTING_RETURN_MENU,
            ACTING_WAIT_RETURN_MENU,
            ACTING_GO_EQUIP,
            ACTING_WAIT_GO_EQUIP,
            DONE,

            PANEL_END
        }

        public enum Button
        {
            HOME,
            BACK
        }

        public State _state;
        /// <summary>
        /// State to return to from ACTING_NEXTCARD while cards remain closed: ACTING_WAIT_TAP after
        /// a single tapped card, or ACTING_ALLSHOW_START while revealing every card.
        /// </summary>
        private State _backState;
        /// <summary>
        /// Counts Update calls spent in ACTING_OPENCARD_WAITOPEN. It is reset to 0 each time
        /// ACTING_OPEN_CARD starts a batch.
        /// </summary>
        private int _workCount;

        /// <summary>
        /// Selects the card set: true uses gachaGameObjs[0] (one card), false uses gachaGameObjs[1]
        /// (ten cards). It also decides whether the all-show button and the ask-more branch apply.
        /// </summary>
        private bool _isOne;
        /// <summary>
        /// Set by the all-show button click and read by TapTest to switch into
        /// ACTING_ALLSHOW_START. It is cleared again only by StartActing or Create.
        /// </summary>
        private bool _isPushedAllShow;
        private bool _isActionAllShow;
        /// <summary>
        /// Set by the next button click. ACTING_OPENCARD_DONE polls it to leave the result screen.
        /// </summary>
        private bool _isPushedNextButton;

        /// <summary>
        /// The 1-based card numbers handled by the current open step. It holds one entry after a
        /// tap, and one or several entries from GetNextOpenCardNumbers during all-show.
        /// </summary>
        private List<int> _openCardNo;
        private global::OutGame.Gacha.GachaFlow _flow = null;

        private UnityEngine.Camera _uicam = null;

        // ガチャ結果画面
        private UnityEngine.GameObject _allShowBtn = null;
        private UnityEngine.GameObject _nextBtn = null;

        private UnityEngine.GameObject _touchBtn = null;
        private List<UITweener> _touchTweeners = null;

        /// <summary>
        /// One rare effect instance, created once in Create and shared by both card sets and all
        /// their cards.
        /// </summary>
        private GachaRareEf gachaRareEf = null;

        // card entry
        private GachaOpenRareBase _openCard = null;
        /// <summary>
        /// Card id of the first rare card in the current batch, or -1 when the batch has none.
        /// </summary>
        private int _openCardID;
        /// <summary>
        /// 1-based number of the opened card the player tapped. ACTING_PREVIEW_CARD reads it to
        /// look up the card id.
        /// </summary>
        private int _preCardNo;
        private GachaPreviewCardPanel _prevCardWnd = null;

        /// <summary>
        /// Two card sets: index 0 holds the single-card layout and index 1 the ten-card layout.
        /// </summary>
        private GachaGameObjects[] gachaGameObjs;
        /// <summary>
        /// The set in use, chosen by StartActing from _isOne. Every per-card call in Update goes
        /// through it.
        /// </summary>
        private GachaGameObjects _current = null;


        /// <summary>
        /// Wraps the child object named "rare_ef" together with every UITweener on it and its
        /// descendants, so the whole effect can be shown and replayed in one call.
        /// </summary>
        public class GachaRareEf {
            private UnityEngine.GameObject _rare_ef;
            private UITweener[] _rare_ef_tweens;

            public GachaRareEf(UnityEngine.GameObject parent) {
                _rare_ef = brivovio.TBmonoBehaviour.SearchAssignPass(parent.transform, "rare_ef");
                if (null != _rare_ef) {
                    List<UITweener> tweens = new List<UITweener>();
                    CollectUITweeners(_rare_ef, tweens);
                    _rare_ef_tweens = tweens.ToArray();
                }
            }
            /// <summary>
            /// Walks the hierarchy depth first. Each object's own tweeners are added before those
            /// of its children.
            /// </summary>
            private void CollectUITweeners(UnityEngine.GameObject go, List<UITweener> list) {
                list.AddRange(go.GetComponents<UITweener>());
                foreach (UnityEngine.GameObject o in go.GetChildren(true)) {
                    CollectUITweeners(o, list);
                }
            }
            /// <summary>
            /// Activating rewinds and replays every collected tweener from its start, so each
            /// showing plays the full effect. Deactivating only hides the object.
            /// </summary>
            public void SetActive(bool isActive) {
                _rare_ef.SetActive(isActive);
                if (isActive) {
                    foreach (UITweener t in _rare_ef_tweens) {
                        t.enabled = true;
                        t.ResetToBeginning();
                        t.PlayForward();
                    }
                }
            }
        }
       
        /// <summary>
        /// One card slot. `no` is the 1-based position in its set, and every gachaResult, cardUraId
        /// and cardGlowColors lookup uses no-1 as the index.
        /// </summary>
        public class GachaCard {
            public int no;
            public UnityEngine.GameObject hitbox;
            public UnityEngine.GameObject card;
            public UnityEngine.GameObject cardOp1;
            public UnityEngine.GameObject cardOp3;
            public UnityEngine.GameObject cardCl3;
            public UnityEngine.GameObject newIcon;

            private GachaRareEf gachaRareEf = null;
            
            public CardImageAssigner cardImageAssigner;
            
            private UITweener _lastTweener = null;
            private string _openCardName;
            public bool isOpen;

            private bool _isOpenAnimeDone;
            private bool _isFixAnimeDone;

            private GachaFlow _flow = null;

            /// <summary>
            /// The hitbox name comes from start+no-1 as two digits. The ten-card set (start 1)
            /// gives null_card_01 to null_card_10, and the single set (start 11, no 1) gives
            /// null_card_11.
            /// </summary>
            public GachaCard(UnityEngine.GameObject cardsRoot, GachaRareEf rare, int start, int n) {
                no = n;
                gachaRareEf = rare;
                cardImageAssigner = new CardImageAssigner();

                hitbox = brivovio.TBmonoBehaviour.SearchAssignPass(cardsRoot.transform, "null_card_" + (start + no -1).ToString("D2"));
                card = brivovio.TBmonoBehaviour.SearchAssignPass(hitbox.transform, "cardSet");
                cardOp1 = brivovio.TBmonoBehaviour.SearchAssignPass(card.transform, "open1");
                cardOp3 = brivovio.TBmonoBehaviour.SearchAssignPass(card.transform, "open3");
                cardCl3 = brivovio.TBmonoBehaviour.SearchAssignPass(card.transform, "close3");
                newIcon = brivovio.TBmonoBehaviour.SearchAssignPass(card.transform, "new_icon");
                isOpen = false;

                // With a null flow this hides every open/close variant, sets the green back and
                // leaves the glow untouched.
                PrepareForActing(null);
            }

            public string OpenCardName { get { return _openCardName; } }
            /// <summary>
            /// Reports false until a flow has been stored. Cards of rarity 3 or higher need both
            /// the open and the fix animation finished; lower rarities need only the open
            /// animation.
            /// </summary>
            public bool isOpened { get {
                if (_flow==null) return false;
                if (_flow.gachaResult[no-1].rarity >= 3) {
                    return  _isOpenAnimeDone && _isFixAnimeDone;
                } else {
                    return _isOpenAnimeDone;
                }
            } }
            public bool isOpenAnimeDone { get { return _isOpenAnimeDone; } }
            public bool isFixAnimeDone { get { return _isFixAnimeDone; } }

            /// <summary>
            /// Resets the card to face down. A null flow keeps the previously stored flow and skips
            /// the glow setup. The back sprite follows this card's cardUraId: 1 selects gold, 2
            /// selects rainbow, and any other value selects green.
            /// </summary>
            public void PrepareForActing(GachaFlow flow) {
                if (null != flow) _flow = flow;

                // Shows the card root but hides every face variant and the new icon, so the card
                // sits face down until StartOpenCard activates a variant.
                card.SetActive(true);

                cardOp1.SetActive(false);
                cardOp3.SetActive(false);
                cardCl3.SetActive(false);
                newIcon.SetActive(false);
                
                UnityEngine.GameObject go;
                // The default back is green. A cardUraId of 1 or 2 replaces it only when a flow is
                // passed.
                string backName = "card_back_green";
                if (null != flow) {
                    if (flow.cardUraId[no-1] == 1) { backName = "card_back_gold"; }
                    if (flow.cardUraId[no-1] == 2) { backName = "card_back_rainbow"; }
                }
                // Both open variants get the same back sprite, because StartOpenCard later picks
                // either one depending on rarity.
                go = cardOp1.transform.Find("card_back").gameObject;
                go.GetComponent<UISprite>().spriteName = backName;
                go = cardOp3.transform.Find("card_back").gameObject;
                go.GetComponent<UISprite>().spriteName = backName;

                hitbox.SetActive(true);
                // Resetting isOpen makes the card hittable again by GetHitCardNumber with isOpend
                // false. Clearing both done flags makes isOpened false.
                isOpen = false;
                _isOpenAnimeDone = false;
                _isFixAnimeDone = false;

                if (null != flow) {
                    go = brivovio.TBmonoBehaviour.SearchAssignPass(cardOp1.transform, "glow");
                    SetGlow(go, flow.cardGlowColors[no-1]);
                    go = brivovio.TBmonoBehaviour.SearchAssignPass(cardOp3.transform, "glow");
                    SetGlow(go, flow.cardGlowColors[no-1]);
                    go = brivovio.TBmonoBehaviour.SearchAssignPass(cardCl3.transform, "glow");
                    SetGlow(go, flow.cardGlowColors[no-1]);
                }

                // Restores the default sprite depths (front 11, back 12), undoing any raise made
                // for a rare opening.
                SetPrw(false);
            }

            /// <summary>
            /// A positive value shows the glow: 1 tints it white, any other positive value tints it
            /// yellow, and its tweeners are enabled and rewound. Zero or a negative value hides it.
            /// </summary>
            private void SetGlow(UnityEngine.GameObject go, int c) {
                if (c>0) {
                    go.GetComponent<UISprite>().color = c==1 ? UnityEngine.Color.white : UnityEngine.Color.yellow;
                    go.SetActive(true);
                    UITweener[] tws = go.GetComponents<UITweener>();
                    foreach (UITweener tw in tws) {
                        tw.enabled = true;
                        tw.ResetToBeginning();
                    }
                } else {
                    go.SetActive(false);
                }
            }

            /// <summary>
            /// Sets the draw order of the face sprites. When isTop is true, the front goes one
            /// above the new icon's depth and the back one above that. For example, a new icon at
            /// depth 20 gives front 21 and back 22. Otherwise the depths are 11 and 12. close3's
            /// card_frontR gets only the front depth.
            /// </summary>
            private void SetPrw(bool isTop) {
                UnityEngine.GameObject go;
                int d = isTop ? newIcon.GetComponent<UISprite>().depth+1 : 11;
                
                go = brivovio.TBmonoBehaviour.SearchAssignPass(cardOp1.transform, "card_front");
                go.GetComponent<UISprite>().depth = d;
                go = brivovio.TBmonoBehaviour.SearchAssignPass(cardOp1.transform, "card_back");
                go.GetComponent<UISprite>().depth = d+1;
                
                go = brivovio.TBmonoBehaviour.SearchAssignPass(cardOp3.transform, "card_front");
                go.GetComponent<UISprite>().depth = d;
                go = brivovio.TBmonoBehaviour.SearchAssignPass(cardOp3.transform, "card_back");
                go.GetComponent<UISprite>().depth = d+1;
                
                go = brivovio.TBmonoBehaviour.SearchAssignPass(cardCl3.transform, "card_frontR");
                go.GetComponent<UISprite>().depth = d;
            }

            /// <summary>
            /// Sound 36 plays for every card. Rarity 3 also plays 41 and rarity 4 also plays 42.
            /// </summary>
            public void StartOpenCard(GachaFlow flow) {
                SoundManager.Instance.PlaySE(36);
                if (flow.gachaResult[no-1].rarity == 3) { SoundManager.Instance.PlaySE(41); }
                if (flow.gachaResult[no-1].rarity == 4) { SoundManager.Instance.PlaySE(42); }

                bool isRare3Op = (flow.gachaResult[no-1].rarity >= 3);
                
                // Rare cards are drawn above the new icon while they animate. CallbackDoneFixAnime
                // or PrepareForActing lowers them again.
                SetPrw(isRare3Op);

                // Hides the matching card on the draw lotteries panel, so only this panel's copy
                // is seen turning.
                flow._gachaDrawLotteriesPanel.HideCard(no);

                UnityEngine.GameObject go;
                // Rarity 3 and above use the open3 variant, which is later swapped for close3 by
                // StartFixCard. Lower rarities use open1, which needs no second phase.
                UnityEngine.GameObject cardOp = isRare3Op ? cardOp3 : cardOp1;

                go = brivovio.TBmonoBehaviour.SearchAssignPass(cardOp.transform, "card_front");
                UISprite sp = go.GetComponent<UISprite>();
                // Starts with the placeholder sprite "card_L_empty" before the real image is
                // assigned.
                cardImageAssigner.Create(sp, CardImageAssigner.Type.Detail, null, "card_L_empty");
                // Rarity 4 shows whieCard from the draw lotteries panel at this stage.
                // StartFixCard later sets the real card image on close3.
                if (flow.gachaResult[no-1].rarity == 4) {
                    cardImageAssigner.ForceSet(flow._gachaDrawLotteriesPanel.whieCard);
                } else {
                    cardImageAssigner.Set(flow.gachaResult[no-1].card_id, null);
                }

                // Resolves the card's display name through its message id. CheckOpenCardEvent
                // reads it for the rare panel.
                int nameMsgId = brivovio.TBsingleton<TBDBManager>.Instance._cardParamAccessor.get_name(flow.gachaResult[no-1].card_id);
                _openCardName = OutGameMessage.getMsgData(nameMsgId);

                // All tweeners under the variant's back and front parts restart together. The
                // onFinished of the one ending last is replaced with CallbackDoneOpenAnime, which
                // is how _isOpenAnimeDone becomes true.
                UITweener[] twns = GetUITweeners(cardOp);
                SetTweenerEnable(twns);
                _lastTweener = GetLastUITweener(twns);
                if (null != _lastTweener) {
                    EventDelegate.Set(_lastTweener.onFinished, CallbackDoneOpenAnime);
                }
                cardOp.SetActive(true);

                // isOpen turns true as soon as the animation starts, while isOpened waits for the
                // callbacks. isAllCardOpen and isAllCardOpened differ on exactly this.
                isOpen = true;
                _isOpenAnimeDone = false;
            }

            /// <summary>
            /// Second phase for rarity 3 and above, started from ACTING_WAIT_TAP2. It puts the real
            /// card image on close3's card_frontR and replays its tweeners. The last-ending tweener
            /// fires CallbackDoneFixAnime.
            /// </summary>
            public void StartFixCard(GachaFlow flow) {
                UnityEngine.GameObject go;

                go = brivovio.TBmonoBehaviour.SearchAssignPass(cardCl3.transform, "card_frontR");
                UISprite sp = go.GetComponent<UISprite>();
                cardImageAssigner.Create(sp, CardImageAssigner.Type.Detail, null, "card_L_empty");
                cardImageAssigner.Set(flow.gachaResult[no-1].card_id, null);

                UITweener[] twns = GetUITweeners(cardCl3);
                SetTweenerEnable(twns);
                _lastTweener = GetLastUITweener(twns);
                if (null != _lastTweener) {
                    EventDelegate.Set(_lastTweener.onFinished, CallbackDoneFixAnime);
                }

                // Swapping open3 for close3 and hiding the shared rare effect keeps only the fixed
                // card face visible.
                cardOp3.SetActive(false);
                cardCl3.SetActive(true);

                if (gachaRareEf != null)
                    gachaRareEf.SetActive(false);

                _isFixAnimeDone = false;
            }

            /// <summary>
            /// Only results whose state is 0 get the new icon. Its tweeners are restarted before it
            /// is shown. The flow used here is the one stored by PrepareForActing.
            /// </summary>
            public void ShowNewStamp() {
                if (_flow.gachaResult[no-1].state == 0) {
                    UITweener[] twns = newIcon.GetComponentsInChildren<UITweener>();
                    SetTweenerEnable(twns);
                    newIcon.SetActive(true);
                }
            }

            /// <summary>
            /// Gathers tweeners only under the children named card_back, card_front and
            /// card_frontR. Any of the three that is absent is skipped.
            /// </summary>
            private UITweener[] GetUITweeners(UnityEngine.GameObject go) {
                List<UITweener> list = new List<UITweener>();
                
                UnityEngine.GameObject c;
                c = brivovio.TBmonoBehaviour.SearchAssignPass(go.transform, "card_back");
                if (null != c) list.AddRange(c.GetComponentsInChildren<UITweener>());
                c = brivovio.TBmonoBehaviour.SearchAssignPass(go.transform, "card_front");
                if (null != c) list.AddRange(c.GetComponentsInChildren<UITweener>());
                c = brivovio.TBmonoBehaviour.SearchAssignPass(go.transform, "card_frontR");
                if (null != c) list.AddRange(c.GetComponentsInChildren<UITweener>());
            
                return list.ToArray();
            }
            private void SetTweenerEnable(UITweener[] tweeners) {
                foreach (UITweener t in tweeners) {
                    t.enabled = true;
                    t.ResetToBeginning();
                    t.PlayForward();
                }
            }
            /// <summary>
            /// Picks the enabled tweener with the greatest delay+duration, keeping the earlier one
            /// on ties. For example, delay 0.2 and duration 0.5 (0.7) wins over delay 0 and
            /// duration 0.6. It returns null when no tweener is enabled.
            /// </summary>
            private UITweener GetLastUITweener(UITweener[] tweens) {
                UITweener ret = null;
                float retShowTime = -1.0f;
                foreach (UITweener t in tweens) {
                    if (!t.enabled) continue;
                    if (null==ret || retShowTime < (t.delay+t.duration)) {
                        ret = t;
                        retShowTime = t.delay + t.duration;
                    }
                }
                return ret;
            }
            private void StartRareEf() {
                if (gachaRareEf != null)
                    gachaRareEf.SetActive(true);
            }
            
            private void CallbackDoneOpenAnime() {
                _isOpenAnimeDone = true;
            }
            /// <summary>
            /// Lowers the sprites back to default depth before marking the fix as done, so
            /// ACTING_NEXTCARD sees the card already at normal depth.
            /// </summary>
            private void CallbackDoneFixAnime() {
                SetPrw(false);
                _isFixAnimeDone = true;
            }

            /// <summary>
            /// Resets the card face down, then releases the image assigned through
            /// cardImageAssigner.
            /// </summary>
            public void Destroy() {
                PrepareForActing(null);
                cardImageAssigner.Destroy();
            }
        }
        
        /// <summary>
        /// A set of n cards under the child "null_card_fry". Its methods take 1-based card numbers,
        /// alone or as lists, and forward them to the matching GachaCard.
        /// </summary>
        public class GachaGameObjects {
            public UnityEngine.GameObject cardsRoot;
            public GachaCard[] gachaCards;
            
            private GachaRareEf gachaRareEf = null;

            public GachaGameObjects(UnityEngine.GameObject parent, GachaRareEf rare, int start, int n) {
                gachaRareEf = rare;
                cardsRoot = brivovio.TBmonoBehaviour.SearchAssignPass(parent.transform, "null_card_fry");
                gachaCards = new GachaCard[n];
                for (int i = 0; i < n; ++i) {
                    // Cards are numbered 1 to n, and start offsets only their hitbox names.
                    gachaCards[i] = new GachaCard(cardsRoot, rare, start, i+1);
                }
                
                PrepareForActing(null);
            }

            public bool IsOpenAnimeDone(int no) {
                return gachaCards[no-1].isOpenAnimeDone;
            }
            /// <summary>
            /// True only when every listed card has finished its open animation. An empty list
            /// gives true.
            /// </summary>
            public bool IsOpenAnimeDone(List<int> list) {
                var ret = true;
                foreach (var i in list) {
                    if (!IsOpenAnimeDone(i)) { ret = false; break; }
                }
                return ret;
            }

            public bool IsFixAnimeDone(int no) {
                return gachaCards[no-1].isFixAnimeDone;
            }
            public bool IsFixAnimeDone(List<int> list) {
                var ret = true;
                foreach (var i in list) {
                    if (!IsFixAnimeDone(i)) { ret = false; break; }
                }
                return ret;
            }

            /// <summary>
            /// True once every card has started opening, which can happen while animations are
            /// still running.
            /// </summary>
            public bool isAllCardOpen {
                get {
                    for (int i = 0; i < gachaCards.Length; ++i) {
                        if (gachaCards[i].isOpen == false) { return false; }
                    }
                    return true;
                }
            }
            /// <summary>
            /// True once every card is fully opened by the GachaCard.isOpened rule. ACTING_NEXTCARD
            /// uses this to decide that the reveal is complete.
            /// </summary>
            public bool isAllCardOpened {
                get {
                    for (int i = 0; i < gachaCards.Length; ++i) {
                        if (gachaCards[i].isOpened == false) { return false; }
                    }
                    return true;
                }
            }
            public bool IsCardOpened(List<int> list) {
                foreach (var i in list) {
                    if (gachaCards[i-1].isOpened == false) { return false; }
                }
                return true;
            }
            
            /// <summary>
            /// Hides the shared rare effect, then resets every card. The flow is passed on, so a
            /// null flow leaves the cards green-backed with no glow.
            /// </summary>
            public void PrepareForActing(GachaFlow flow) {
                if (gachaRareEf != null)
                    gachaRareEf.SetActive(false);
                for (int i = 0; i < gachaCards.Length; ++i) {
                    gachaCards[i].PrepareForActing(flow);
                }
            }

            /// <summary>
            /// The XOR skips cards whose isOpen differs from isOpend. With isOpend false, an open
            /// card gives true^false and is skipped, so only closed cards match; with true, only
            /// open cards match. The collider name is compared with "null_card_" plus the card's no
            /// as two digits. The result is the 1-based index, or 0 when nothing matches or col is
            /// null.
            /// </summary>
            public int GetHitCardNumber(UnityEngine.Collider2D col, bool isOpend = false) {
                if (null == col) { return 0; }
                
                for (int i = 0; i < gachaCards.Length; ++i) {
                    if (gachaCards[i].isOpen ^ isOpend) { continue; }
                    if (col.name == "null_card_"+gachaCards[i].no.ToString("D2")) { return i+1; }
                }
                return 0;
            }
            /// <summary>
            /// Returns the 1-based number of the first card not yet opened, or 0 when all are open.
            /// </summary>
            public int GetNextOpenCardNumber() {
                for (int i = 0; i < gachaCards.Length; ++i) {
                    if (gachaCards[i].isOpen == false) { return i+1; }
                }
                return 0;
            }
            /// <summary>
            /// Returns every unopened card below rarity 3 so they open together. If none are left,
            /// it returns only the first unopened card, so rare cards open one at a time. For
            /// example, with cards 1 and 2 open and cards 4 and 7 rare, calls return 3,5,6,8,9,10,
            /// then 4, then 7, then an empty list.
            /// </summary>
            public List<int> GetNextOpenCardNumbers(GachaFlow flow) {
                List<int> ret = new List<int>();
                for (int i = 0; i < gachaCards.Length; ++i) {
                    if (gachaCards[i].isOpen == false && flow.gachaResult[i].rarity < 3) { ret.Add(i+1); }
                }
                if (ret.Count == 0) {
                    for (int i = 0; i < gachaCards.Length; ++i) {
                        if (gachaCards[i].isOpen == false) { ret.Add(i+1); break; }
                    }
                }
                return ret;
            }

            public void StartOpenCard(GachaFlow flow, int n) {
                gachaCards[n-1].StartOpenCard(flow);
            }
            public void StartOpenCard(GachaFlow flow, List<int> list) {
                foreach (int n in list) {
                    StartOpenCard(flow, n);
                }
            }

            public void StartFixCard(GachaFlow flow, int n) {
                gachaCards[n-1].StartFixCard(flow);
            }
            public void StartFixCard(GachaFlow flow, List<int> list) {
                foreach (int n in list) {
                    StartFixCard(flow, n);
                }
            }
            public void SetCardPrw(int cardNo, bool isTop) {
            }
            public void SetCardPrw(List<int> list, bool isTop) {
                foreach (int n in list) {
                    SetCardPrw(n, isTop);
                }
            }
            public void ShowNewStamp(int cardNo) {
                gachaCards[cardNo-1].ShowNewStamp();
            }
            public void ShowNewStamp(List<int> list) {
                foreach (int n in list) {
                    ShowNewStamp(n);
                }
            }
            /// <summary>
            /// Resets the cards before releasing their images. The null checks let it run on a
            /// partly built set.
            /// </summary>
            public void Destroy() {
                PrepareForActing(null);
                if (null != gachaCards) {
                    for (int i = 0; i < gachaCards.Length; ++i) { if (gachaCards[i] != null) { gachaCards[i].Destroy(); } }
                }
            }
        }

        // 生成
        public override void Create(UnityEngine.GameObject go)
        {
            // _panel is only read after the base class has run.
            base.Create(go);

            // Camera取得
            UnityEngine.GameObject uicam = UnityEngine.GameObject.Find("UICamera");
            // The UI camera converts mouse positions to world points for the Physics2D hit tests
            // in TapTest and ACTING_OPENCARD_DONE.
            _uicam = uicam.GetComponent<UnityEngine.Camera>();

            /** カードのゲームオブジェクト */

            if (gachaRareEf == null)
                gachaRareEf = new GachaRareEf(_panel);

            // Both sets are built up front, and StartActing picks one. With the offsets 11 and 1,
            // the single card uses hitbox null_card_11 and the ten cards use null_card_01 to
            // null_card_10.
            gachaGameObjs = new GachaGameObjects[2];
            gachaGameObjs[0] = new GachaGameObjects(_panel, gachaRareEf, 11, 1);
            gachaGameObjs[1] = new GachaGameObjects(_panel, gachaRareEf, 1, 10);

            // Each button hides itself in its click handler and sets a flag that Update polls.
            // This way a click takes effect on the state machine's next step, not inside the click
            // handler.
            _allShowBtn = brivovio.TBmonoBehaviour.SearchAssignPass(_panel.transform, "com_btn_001");
            UIButton btn = _allShowBtn.GetComponent<UIButton>();
            EventDelegate.Set(btn.onClick, pushedAllShow);
            _nextBtn = brivovio.TBmonoBehaviour.SearchAssignPass(_panel.transform, "com_btn_001_next");
            btn = _nextBtn.GetComponent<UIButton>();
            EventDelegate.Set(btn.onClick, pushedNextButton);

            // Tweeners under "Touch" are collected once here, and EnableTweeners later switches
            // them by group.
            _touchBtn = brivovio.TBmonoBehaviour.SearchAssignPass(_panel.transform, "Touch");
            _touchTweeners = new List<UITweener>();
            CollectUITweeners(_touchBtn, _touchTweeners);

            _isPushedAllShow = false;
            _isActionAllShow = false;
            _isPushedNextButton = false;
            // The panel stays idle in INIT until setFlowInstance and StartActing are called.
            _state = State.INIT;
        }
        private void CollectUITweeners(UnityEngine.GameObject go, List<UITweener> list) {
            list.AddRange(go.GetComponents<UITweener>());
            foreach (UnityEngine.GameObject o in go.GetChildren(true)) {
                CollectUITweeners(o, list);
            }
        }

        /// <summary>
        /// Tweeners whose tweenGroup equals group are enabled and played forward; all others are
        /// disabled. Every tweener is rewound after that, so the chosen group runs from its start.
        /// </summary>
        private void EnableTweeners(List<UITweener> list, int group) {
            foreach (UITweener t in list) {
                if (t.tweenGroup == group) {
                    t.enabled = true;
                    t.PlayForward();
                } else {
                    t.enabled = false;
                }
                t.ResetToBeginning();
            }
        }

        //--------------------------------------------------.

        private void pushedAllShow() {
            // Hiding the button at once means a second click cannot arrive.
            _isPushedAllShow = true;
            _allShowBtn.SetActive(false);
        }
        public void panelOff() { }

        private void pushedNextButton() {
            _isPushedNextButton = true;
            _nextBtn.SetActive(false);
        }

        /// <summary>
        /// 表示.
        /// </summary>
        /// <param name="hide">即座に表示するか.</param>
        public override void Show(bool hide = false, int option = 0)
        {
            base.Show(hide, option);
        }

        /// <summary>
        /// Needs setFlowInstance first, since it reads _flow and _isOne. The unused set is reset
        /// with a null flow, and the used set gets the real backs and glow. All-show is offered
        /// only for the ten-card set.
        /// </summary>
        public void StartActing() {
            _isPushedAllShow = false;
            _isActionAllShow = false;
            _isPushedNextButton = false;

            _state = State.ACTING_START;

            _current = gachaGameObjs[_isOne ? 0 : 1];
            gachaGameObjs[0].PrepareForActing(_isOne ? _flow : null);
            gachaGameObjs[1].PrepareForActing(!_isOne ? _flow : null);
            if (_isOne) {
                _allShowBtn.SetActive(false);
            } else {
                _allShowBtn.SetActive(true);
            }
            _nextBtn.SetActive(false);
            
            // Restarts the Touch tweeners of group 5 and stops the rest.
            EnableTweeners(_touchTweeners, 5);
            
            Show();
        }
        
        /// <summary>
        /// Stores the draw result and layout. STANDBY does nothing in Update, so the sequence waits
        /// for StartActing.
        /// </summary>
        public void setFlowInstance(GachaFlow flow, bool isOne) {
            _flow = flow;
            _state = State.STANDBY;
            _isOne = isOne;
        }

        /// <summary>
        /// Scans _openCardNo in order and stops at the first card with rarity 3 or higher. Its id,
        /// rarity and name pick the rarity 3 or 4 panel. A batch without one leaves _openCardID at
        /// -1 and _openCard null.
        /// </summary>
        private void CheckOpenCardEvent() {
            _openCardID = -1;
            
            int n = 0;
            string cardName = "--";
            foreach (var no in _openCardNo) {
                if (_flow.gachaResult[no-1].rarity >= 3) { 
                    _openCardID = _flow.gachaResult[no-1].card_id;
                    n = _flow.gachaResult[no-1].rarity;
                    cardName = gachaGameObjs[_isOne?0:1].gachaCards[no - 1].OpenCardName;
                    break;
                }
            }

            // レアリティによって演出変更
            _openCard = null;
            if (_openCardID>=0) {
                switch (n) {
                case 3: _openCard = _flow._gachaOpenRare3Panel; break;
                case 4: _openCard = _flow._gachaOpenRare4Panel; break;
                default: break;
                }
                if (_openCard != null) {
                    _openCard.SetCardName(cardName);
                }
            }
        }

        /// <summary>
        /// 更新.
        /// </summary>
        public override void Update()
        {
            // One step of the reveal sequence runs per call. Most states move forward by assigning
            // _state, and the waiting states poll a flag, a panel or the fade each call.
            switch (_state) {
                case State.INIT:
                break;

                case State.STANDBY:
                break;

                case State.WAIT:
                    _state = State.MENU;
                    break;

                // メニュー(選択待ち)
                case State.MENU:
                break;

                // 開幕処理.
                case State.ACTING_START:
                    // When the flow's isJizou is set, the lucky panel sequence plays before the
                    // first tap is accepted.
                    _state = _flow.isJizou ? State.ACTING_JIZOU : State.ACTING_WAITTAP_INIT;
                    break;

                case State.ACTING_JIZOU:
                    // 時蔵が出てて妙に待たされる演出
                    _flow._gachaLuckyPanel.setFlowInstance(_flow);
                    _state = State.ACTING_JIZOU_WAIT;
                    break;
                case State.ACTING_JIZOU_WAIT:
                    if (_flow._gachaLuckyPanel.IsDone()) {
                        _state = State.ACTING_WAITTAP_INIT;
                    }
                    break;

                case State.ACTING_WAITTAP_INIT:
                    _state = State.ACTING_WAIT_TAP;
                    break;

                // カードめくる待ち
                case State.ACTING_WAIT_TAP:
                    // TapTest either starts all-show or moves to ACTING_OPEN_CARD for the tapped
                    // card.
                    TapTest();
                    break;

                // カードを開く
                case State.ACTING_OPEN_CARD:
                    // Starts every card in the batch at once. _workCount restarts the fixed wait
                    // used for normal cards.
                    _current.StartOpenCard(_flow, _openCardNo);
                    _workCount = 0;
                    _state = State.ACTING_OPENCARD_WAITOPEN;
                    break;
                case State.ACTING_OPENCARD_WAITOPEN:
                    // レアが出ないときは、適当なカード展開時間が終わったら次に進む
                    if (!_current.isAllCardOpen) {
                        bool hasNormalCard = false;
                        foreach (int card in _openCardNo) {
                            if (_flow.gachaResult[card - 1].rarity < 3) {
                                hasNormalCard = true;
                                break;
                            }
                        }
                        if (hasNormalCard) {
                            int workToDone = 15;
                            if (_openCardNo.Count > 1) { workToDone = 30; }
                            if (++_workCount >= workToDone) {
                                _state = State.ACTING_NEXTCARD;
                            }
                            break;
                        }
                    }
                    // Waits for every card in the batch to finish its open animation. A rare card
                    // then starts its panel; otherwise the step ends.
                    if (_current.IsOpenAnimeDone(_openCardNo)) {
                        CheckOpenCardEvent();
                        if (_openCard != null) {
                            _state = State.ACTING_WAIT_TAP2;
                            _openCard.Start(_openCardID);
                        } else {
                            _state = State.ACTING_NEXTCARD;
                        }
                    }
                    break;
                case State.ACTING_WAIT_TAP2:
                    // When the rare panel reports IsActWait, the rare card moves to its close3
                    // face.
                    if (_openCard.IsActWait()) {
                        _current.StartFixCard(_flow, _openCardNo);
                        _state = State.ACTING_CLOSE_CARD;
                    }
                    break;
                case State.ACTING_CLOSE_CARD:
                    // The rare panel is exited only after it reports done and every card in the
                    // batch satisfies isOpened, which includes the fix animation.
                    if (_openCard.IsDone() && _current.IsCardOpened(_openCardNo)) {
                        _openCard.PanelExit();
                        _state = State.ACTING_NEXTCARD;
                    }
                    break;

                case State.ACTING_NEXTCARD:
                    _current.SetCardPrw(_openCardNo, false);
                    // The new icon shows only after each card in the batch has finished opening,
                    // or after the timeout for normal cards.
                    _current.ShowNewStamp(_openCardNo);

                    // Once every card is fully opened, the next button replaces all-show, RestCard
                    // is called on the draw lotteries panel, and the screen waits in
                    // ACTING_OPENCARD_DONE. Otherwise it returns to _backState for more cards.
                    if (_current.isAllCardOpened) {
                        _state = State.ACTING_OPENCARD_DONE;

                        _nextBtn.SetActive(true);
                        _allShowBtn.SetActive(false);

                        _flow._gachaDrawLotteriesPanel.RestCard();
                    } else {
                        _state = _backState;
                    }
                    break;

                case State.ACTING_OPENCARD_DONE:
                    // Here a tap is tested only against opened cards, which is why isOpend is
                    // true, and a hit opens the preview for that card.
                    if(UnityEngine.Input.GetMouseButtonDown(0))
                    {
                        var worldPos = _uicam.ScreenToWorldPoint(UnityEngine.Input.mousePosition);
                        var col = UnityEngine.Physics2D.OverlapPoint( worldPos);
                        int cardNo = _current.GetHitCardNumber(col, true);
                        if (cardNo > 0) {
                            _preCardNo = cardNo;
                            _state = State.ACTING_PREVIEW_CARD;
                        }
                    }

                    // 次へを押したとき
                    if (_isPushedNextButton) {
                        _state = State.ACTING_RETURN_MENU;

                        if (!_isOne && _flow.CanTryMore()) {
                            EnableTweeners(_touchTweeners, 5);
                            _state = State.ACTING_ASK_MORE;
                        }
                    }
                    break;

                case State.ACTING_PREVIEW_CARD:
                    // The preview shows the result at _preCardNo and stays until its back button
                    // calls OnPrevCardWndBackTap.
                    _prevCardWnd = OutGameManager.Instance.GetPanelInstance<GachaPreviewCardPanel>(OutGameManager.PanelID.GachaPreviewCardPanel);
                    int previewCardId = _flow.gachaResult[_preCardNo - 1].card_id;
                    _prevCardWnd.InitData(previewCardId);
                    _prevCardWnd.Show();
                    _prevCardWnd.SetBackBtnCallback(OnPrevCardWndBackTap);
                    SoundManager.Instance.PlaySE(3);
                    _state = State.ACTING_PREVIEW_CARD_WAIT;
                    break;
                case State.ACTING_PREVIEW_CARD_WAIT:
                    break;

                // 全カード表示
                case State.ACTING_ALLSHOW_START:
                    // Each pass takes the next batch from GetNextOpenCardNumbers. An empty batch
                    // means everything is open, so it goes to the ask-more or menu exit. Otherwise
                    // it opens the batch and returns here through _backState.
                    _openCardNo = _current.GetNextOpenCardNumbers(_flow);
                    if (_openCardNo.Count == 0) {
                        if (!_isOne && _flow.CanTryMore()) {
                            _state = State.ACTING_ASK_MORE;
                        } else {
                            _state = State.ACTING_RETURN_MENU;
                        }
                    } else {
                        _backState = State.ACTING_ALLSHOW_START;
                        _state = State.ACTING_OPEN_CARD;
                    }
                    break;

                // ワンモアプリーズ
                case State.ACTING_ASK_MORE:
                    break;

                case State.ACTING_ONEMORE_START_FADEOUT:
                    // The fade is requested before the wait state. The hand-off to the draw
                    // lotteries panel happens only when fadeEnd reports the fade finished.
                    FadeManager.Instance.Request(FadeManager.Type.In);
                    _state = State.ACTING_ONEMORE_WAIT_FADEOUT;
                    break;

                case State.ACTING_ONEMORE_WAIT_FADEOUT:
                    if (FadeManager.Instance.fadeEnd) {
                        // Setting STANDBY_ONEMORE on the draw lotteries panel passes control back
                        // to it for another draw, then this panel hides itself.
                        _flow._gachaDrawLotteriesPanel._state = GachaDrawLotteriesPanel.State.STANDBY_ONEMORE;
                        _panel.SetActive(false);
                        _state = State.DONE;
                    }
                    break;

                // メニューに戻る
                case State.ACTING_RETURN_MENU:
                    // Leaving waits while any UIDialogManager dialog is open, so no fade starts
                    // under a dialog.
                    if (UIDialogManager.Instance.IsShowDialog()) {
                        break;
                    }
                    FadeManager.Instance.Request(FadeManager.Type.In);
                    _state = State.ACTING_WAIT_RETURN_MENU;
                    break;

                case State.ACTING_WAIT_RETURN_MENU:
                    if (FadeManager.Instance.fadeEnd) {
                        // RETURN on the draw lotteries panel is set only after the fade completes.
                        _flow._gachaDrawLotteriesPanel._state = GachaDrawLotteriesPanel.State.RETURN;
                        _panel.SetActive(false);
                        _state = State.DONE;
                    }
                    break;

                case State.ACTING_GO_EQUIP:
                    if (UIDialogManager.Instance.IsShowDialog()) {
                        break;
                    }
                    // Uses the same dialog wait and fade as the menu return.
                    FadeManager.Instance.Request(FadeManager.Type.In);
                    _state = State.ACTING_WAIT_GO_EQUIP;
                    break;

                case State.ACTING_WAIT_GO_EQUIP:
                    if (FadeManager.Instance.fadeEnd) {
                        _flow._gachaDrawLotteriesPanel._state = GachaDrawLotteriesPanel.State.RETURN;
                        // Matches the menu return, but also sets _isGoEquip on the draw lotteries
                        // panel and requests a Type.Out fade right after hiding this panel.
                        _flow._gachaDrawLotteriesPanel._isGoEquip = true;
                        _panel.SetActive(false);
                        FadeManager.Instance.Request(FadeManager.Type.Out);
                        _state = State.DONE;
                    }
                    break;

                case State.DONE:
                break;
            }
        }

        /// <summary>
        /// Hides the preview window, plays sound 2 and returns to ACTING_OPENCARD_DONE, so more
        /// cards can be previewed or next pressed.
        /// </summary>
        protected void OnPrevCardWndBackTap() {
            _prevCardWnd.Show(true);
            SoundManager.Instance.PlaySE(2);
            _state = State.ACTING_OPENCARD_DONE;
        }
        private void TapTest() {
            // A pending all-show request wins over taps. The state check keeps it from re-entering
            // while all-show is already in progress.
            if (_isPushedAllShow && _state != State.ACTING_ALLSHOW_START) {
                _isActionAllShow = true;
                _state = State.ACTING_ALLSHOW_START;
                return;
            }

            // The collider under the pointer is found on every call, but it is only used on a
            // left-button press in the same frame.
            var worldPos = _uicam.ScreenToWorldPoint(UnityEngine.Input.mousePosition);
            var col = UnityEngine.Physics2D.OverlapPoint( worldPos);

            if(UnityEngine.Input.GetMouseButtonDown(0))
            {
                // Only closed cards count here (isOpend defaults to false), so an already opened
                // card cannot be opened again.
                int cardNo = _current.GetHitCardNumber(col);
                if (cardNo > 0) {
                    // The list is reused across taps. Clearing it leaves exactly one card for this
                    // open step.
                    if (_openCardNo == null) {
                        _openCardNo = new List<int>();
                    } else {
                        _openCardNo.Clear();
                    }
                    _openCardNo.Add(cardNo);
                    _backState = State.ACTING_WAIT_TAP;
                    _state = State.ACTING_OPEN_CARD;
                }
            }
        }

        //--------------------------------------------------.

        public override void Destroy()
        {
            // References are dropped before the card sets are destroyed. Each set resets its cards
            // and releases their images.
            _flow = null;
            _uicam = null;
            _allShowBtn = null;
            _nextBtn = null;
            
            gachaRareEf = null;
            if (null != gachaGameObjs) {
                for (int i = 0; i < gachaGameObjs.Length; ++i) { if (gachaGameObjs[i] != null) { gachaGameObjs[i].Destroy(); } }
            }
            gachaGameObjs = null;
            _current = null;

            base.Destroy();
        }

        /// <summary>
        /// Binds the callback's Excute to the home or back button of the shared common button
        /// panel. Any other value does nothing.
        /// </summary>
        public void SetCallback(ISimpleCallback callback, Button state)
        {
            switch (state) {
                case Button.HOME:
                    ogComBtn buttonbarCommonHome = OutGameManager.Instance.GetPanelInstance<ogComBtn>(OutGameManager.PanelID.CommonButton);
                    buttonbarCommonHome.SetButtonHome(callback.Excute);
                    break;
                case Button.BACK:
                    ogComBtn buttonbarCommonBack = OutGameManager.Instance.GetPanelInstance<ogComBtn>(OutGameManager.PanelID.CommonButton);
                    buttonbarCommonBack.SetButtonBack(callback.Excute);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Resets and releases both card sets, then calls Show with true. Both sets must still
        /// exist, since they are indexed without a null check.
        /// </summary>
        public void PanelExit() {
            gachaGameObjs[0].Destroy();
            gachaGameObjs[1].Destroy();
            
            Show(true);
        }
    }
}

//EOF
