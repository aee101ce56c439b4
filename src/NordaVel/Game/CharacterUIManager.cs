/*
 * Keeps the client's catalogue of character and spell cards, keyed by ID, and answers per-card
 * lookups for the UI. SetCharacterDetails first records the chest state, then starts the
 * LoadAllCharacter coroutine. That coroutine fills the map, sorts character IDs into one list per
 * hand type, applies the saved deck selection and loads prefabs and face sprites from Resources,
 * queuing a bundle load when a prefab is missing. isLoadingInProgress is true while the coroutine
 * runs, so IsAllDataReceived and IsAllPrefabLoaded report false until it ends. Stored entries are
 * reference objects, so setters and upgrades change them in place, and listeners learn of changes
 * through OnCharacterUpdated and OnDefaultCharacterChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using libjingleCSharp.Source.talk_base;
using NordaVel.Helpers;
using NordaVel.NetworkInterface;
using NordaVel.Structs;
using NordaVel.UiScripts.GameScreens;
using NordaVel.Utils;
using UnityEngine;

namespace NordaVel.Game {
    public class CharacterUIManager : Analytics.MonoSingleton<CharacterUIManager> {
        /// <summary>
        /// Maps card ID to details. Values are reference objects (they can be null), so changing a
        /// looked-up value changes the stored entry.
        /// </summary>
        private Dictionary<int, NordaVelCharacterDetailsStruct> m_characterListMap;

        /// <summary>
        /// These per-hand ID lists are filled by createLists in load order, hold no duplicates and
        /// take only CHARACTER elements. getCardList and getCurrecntDefalutAmrit choose among them
        /// by hand type.
        /// </summary>
        public List<int> trailCharIdList;
        public List<int> pureSequenceCharIdList;
        public List<int> sequenceCharIdList;
        public List<int> coloueCharIdList;
        public List<int> pairCharIdList;
        public List<int> highcardCharIdList;
        private bool firstChestUnlocked;
        private bool isFirstChestOpen;
        /// <summary>
        /// True from just after the resource list is read until one fixed update after the last
        /// card is processed. Both readiness checks return false in that window.
        /// </summary>
        private bool isLoadingInProgress;
        /// <summary>
        /// Gets or sets the bundle URL.
        /// </summary>
        /// <value>
        /// The bundle URL.
        /// </value>
        public string bundleUrl { get; private set; }

        /// <summary>
        /// Raised only by FireOnChangeDefaultCard; setCharacterDefault does not raise it.
        /// </summary>
        public event EventHandler<TalkEventArgs.GenericEventArgs1<int>> OnDefaultCharacterChanged;
        /// <summary>
        /// Raised by both UpdateCharacterData overloads, with the card ID as argument.
        /// </summary>
        public event EventHandler<TalkEventArgs.GenericEventArgs1<int>> OnCharacterUpdated;

        public CharacterUIManager() {
            m_characterListMap = new Dictionary<int, NordaVelCharacterDetailsStruct>();
            trailCharIdList = new List<int>();
            pureSequenceCharIdList = new List<int>();
            sequenceCharIdList = new List<int>();
            coloueCharIdList = new List<int>();
            pairCharIdList = new List<int>();
            highcardCharIdList = new List<int>();
            isLoadingInProgress = false;
        }

        /// <summary>
        /// Returns the live dictionary, not a copy. Once resetCharacterCompleteMap swaps in a new
        /// dictionary, a reference taken earlier no longer tracks the manager's state.
        /// </summary>
        public Dictionary<int, NordaVelCharacterDetailsStruct> GetCharacterCompleteMap () {
            return m_characterListMap;
        }

        /// <summary>
        /// Swaps in a fresh dictionary but empties the hand lists in place, so list references
        /// handed out by getCardList stay valid and become empty.
        /// </summary>
        public void resetCharacterCompleteMap () {
            m_characterListMap = new Dictionary<int, NordaVelCharacterDetailsStruct>();
            trailCharIdList.Clear();
            pureSequenceCharIdList.Clear();
            sequenceCharIdList.Clear();
            coloueCharIdList.Clear();
            pairCharIdList.Clear();
            highcardCharIdList.Clear();
        }

        /// <summary>
        /// Returns null for an unknown ID, because TryGetValue leaves the out value at its default.
        /// </summary>
        public NordaVelCharacterDetailsStruct GetcharcterDataObject(int id) {
            NordaVelCharacterDetailsStruct r_valStruct = null;
            m_characterListMap.TryGetValue(id, out r_valStruct);
            return r_valStruct;
        }

        /// <summary>
        /// Checks only that some cards arrived and that loading finished; it does not look at
        /// prefabs or sprites.
        /// </summary>
        public bool IsAllDataReceived () {
            return ((null != m_characterListMap) && (m_characterListMap.Count > 0) && (!isLoadingInProgress));
        }

        /// <summary>
        /// A card counts as loaded when it has a prefab or is marked present in the resource list,
        /// and its face sprite is not the app's shared default sprite. One failing card makes the
        /// whole answer false.
        /// </summary>
        public bool IsAllPrefabLoaded () {
            if (m_characterListMap == null || m_characterListMap.Count == 0 || isLoadingInProgress) {
                return false;
            }

            foreach (KeyValuePair<int, NordaVelCharacterDetailsStruct> entry in m_characterListMap) {
                if ((null == entry.Value.m_prefab && !entry.Value.isPrefabPresentInResource) ||
                    (entry.Value.m_faceSprite == MainApplication.mApp.defaultImageSprite)) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Populates all character in the game.
        /// </summary>
        /// <param name="_characterList">The character list.</param>
        /// <param name="bundleUrl_">
        /// The bundle URL.
        /// </param>
        public void SetCharacterDetails (List<NordaVelCharacterDetailsStruct> _characterList, string bundleUrl_) {
            // Chest state is computed from the incoming list before loading starts, so it does not
            // wait for the coroutine.
            setChestUnlockState(_characterList);
            this.bundleUrl = bundleUrl_;
            StopCoroutine("LoadAllCharacter");
            // The coroutine skips IDs already in the map, so calling this again only adds new IDs
            // and never refreshes existing ones.
            StartCoroutine(LoadAllCharacter(_characterList));
        }

        /// <summary>
        /// Walks the list in order and returns the m_amrit value of the first card marked default,
        /// or 0 when none is default. For list [4,9] with only 9 marked default, the result is
        /// GetCharacterAmrit(9).
        /// </summary>
        private int getDefalutCharacterId (List<int> listToFind_) {
            foreach (var charNo in listToFind_) {
                if (GetCharacterState(charNo)) {
                    return GetCharacterAmrit(charNo);
                }
            }
            return 0;
        }
        /// <summary>
        /// HandType.Nothing, and any value not listed, gives 0.
        /// </summary>
        public int getCurrecntDefalutAmrit (HandType handToFind_) {
            switch (handToFind_) {
                case HandType.Trail:
                    return getDefalutCharacterId(trailCharIdList);
                case HandType.PureSequence:
                    return getDefalutCharacterId(pureSequenceCharIdList);
                case HandType.Sequence:
                    return getDefalutCharacterId(sequenceCharIdList);
                case HandType.Color:
                    return getDefalutCharacterId(coloueCharIdList);
                case HandType.Pair:
                    return getDefalutCharacterId(pairCharIdList);
                case HandType.HighCard:
                    return getDefalutCharacterId(highcardCharIdList);
            }
            return 0;
        }

        /// <summary>
        /// An unknown ID resolves to HandType.Nothing through GetCombName and so gives an empty
        /// string.
        /// </summary>
        public string getCombinationDetail (int id) {
            switch (GetCombName(id)) {
                case HandType.Nothing:
                    return string.Empty;
                case HandType.HighCard:
                    return "The least powerful hand in Teen Patti, this spawns the weakest units in the game. However, if used correctly, they can be the strongest in the game.";
                case HandType.Pair:
                    return "Second to lowest rank in terms of hand strength, use this when you have no proper hand in your deck.";
                case HandType.Color:
                    return "Coming at number four, use this hand when you have no other option available.";
                case HandType.Sequence:
                    return "Rank third in terms of hand strength, use this hand to unleash your strong supporting troops.";
                case HandType.PureSequence:
                    return "The second best hand in Teen Patti, but don't let that fool you. The warriors unleashed by playing this hand are still powerful. Using this will give you a spell.";
                case HandType.Trail:
                    return "The best hand in Teen Patti. Use this to unleash your strongest and fiercest warriors. Using trail will also give you a spell.";
            }
            return string.Empty;
        }
        /// <summary>
        /// Compares the name of the prefab.
        /// </summary>
        /// <returns><c>true</c>, if prefab name was compared, <c>false</c> otherwise.</returns>
        /// <param name="prefabPresentInResource">Prefab present in resource.</param>
        /// <param name="prefabToCompare">Prefab to compare.</param>
        private bool comparePrefabName (string[] prefabPresentInResource, string prefabToCompare) {
            // Entries come from a comma split with no trimming, so a match needs the exact name
            // plus .prefab, ignoring only case. For prefabName "Archer", the entry "archer.prefab"
            // matches but " Archer.prefab" does not.
            prefabToCompare += ".prefab";
            foreach (string _str in prefabPresentInResource) {
                if (string.Compare(_str, prefabToCompare, true) == 0) {
                    return true;
                }
            }
            return false;
        }

        private IEnumerator LoadAllCharacter (List<NordaVelCharacterDetailsStruct> _characterList) {
            // The characterList text asset is read as a comma-separated list of prefab file names.
            // A card whose name is found there takes the branch that marks the prefab present and
            // loads only the face sprite.
            TextAsset Prefabtxt = Resources.Load<TextAsset>("characterList");
            if (null == Prefabtxt) {
                yield return false;
            }
            string[] prefabPresentInResource = Prefabtxt.text.Split(',');
            isLoadingInProgress = true;

            // Frees unreferenced assets and runs a collection before the new assets are loaded.
            Resources.UnloadUnusedAssets();
            GC.Collect();

            int iteration = 0;

            // The saved deck string is read as the user's node name, then the SEPERATOR_DECK_SAVE
            // separator, then comma-separated card IDs. The split uses the last separator, so a
            // name that itself contains the separator still parses.
            string defalutCharSaved = AppSettings.Instance.DeckCharacters;

            bool isDefaultCharSaved = !string.IsNullOrEmpty(defalutCharSaved);
            List<int> splitDefalutChar = new List<int>();
            if (isDefaultCharSaved) {
                int _seperatorIndex = defalutCharSaved.LastIndexOf(Const.SEPERATOR_DECK_SAVE);
                string _userName = string.Empty;
                if (_seperatorIndex != -1) {
                    _userName = defalutCharSaved.Substring(0, _seperatorIndex);
                }

                // The saved selection is used only when its name part equals the current user's
                // Jid node. Otherwise, or when there is no separator or no ID part, it is ignored
                // and each card keeps the isdefault value it arrived with.
                if (!string.IsNullOrEmpty(_userName)
                    && MainApp.m_mainApp.CurrentUser.FriendJid.Node.Equals(_userName)) {
                    // For a saved value made of the user's node, the separator and "3,7,12", from_
                    // points just past the separator and the remainder is "3,7,12".
                    int from_ = _seperatorIndex + Const.SEPERATOR_DECK_SAVE.Length;
                    defalutCharSaved = defalutCharSaved.Substring(from_,defalutCharSaved.Length - from_);
                    if (string.IsNullOrEmpty(defalutCharSaved)) {
                        defalutCharSaved = string.Empty;
                        isDefaultCharSaved = false;
                    }
                } else {
                    defalutCharSaved = string.Empty;
                    isDefaultCharSaved = false;
                }
            }

            if (isDefaultCharSaved) {
                // Each token goes through int.TryParse, so a non-numeric token adds 0 instead of
                // throwing: "3,x,12" gives [3,0,12].
                string[] _defalutIndex = defalutCharSaved.Split(',');
                foreach (string _indexStringToConvert in _defalutIndex) {
                    int _tempVal = 0;
                    int.TryParse(_indexStringToConvert, out _tempVal);
                    splitDefalutChar.Add(_tempVal);
                }
            }

            foreach (NordaVelCharacterDetailsStruct data in _characterList) {
                // An ID already present is skipped entirely: no default update, no list entry and
                // no asset loading.
                if (!m_characterListMap.ContainsKey(data.m_charID)) {
                   
                    if (isDefaultCharSaved) {
                        // With a valid saved deck, list membership overwrites isdefault, which
                        // clears it for cards not in the saved list.
                        data.isdefault = splitDefalutChar.Contains(data.m_charID);
                    }
                  
                    m_characterListMap.Add(data.m_charID, data);
                    // createLists runs before the asset yields, so a card is already in its hand
                    // list as soon as it enters the map.
                    createLists(data);

                    // Names absent from the resource list are loaded from CharacterPrefab under
                    // Resources. Each yield waits for its async request to finish before the asset
                    // is read.
                    if (!comparePrefabName(prefabPresentInResource, data.prefabName)) {
                        data.isPrefabPresentInResource = false;
                        string prefabPath_ = "CharacterPrefab/" + data.prefabName;
                        ResourceRequest req = Resources.LoadAsync<GameObject>(prefabPath_);
                        yield return req;
                        // The as cast gives null when nothing loaded, and that null prefab
                        // triggers the bundle queue below.
                        data.m_prefab = req.asset as GameObject;

                        string faceSpritepath = "CharacterSprites/character/" + data.faceSpriteName;
                        req = Resources.LoadAsync<Sprite>(faceSpritepath);
                        yield return req;
                        data.m_faceSprite = req.asset as Sprite;

                        // Queues a bundle load keyed by the card ID. setPrefab accepts such a
                        // result by ID and type.
                        if ((GameInitializer.Instance.assetLoaderScript != null) && (data.m_prefab == null)) {
                            GameInitializer.Instance.assetLoaderScript.addAssetInfoToLoad (data.prefabBudleName, data.prefabName, data.m_charID);
                        }
                        // Counts only cards on this path. After every third one (when the counter
                        // passes 2), unused assets are freed, a collection runs and the counter
                        // restarts.
                        iteration++;
                        if (iteration > 2) {
                            iteration = 0;
                            Resources.UnloadUnusedAssets();
                            GC.Collect();
                        }
                    } else {
                        // m_prefab is left untouched here; IsAllPrefabLoaded still accepts the
                        // card because of this flag.
                        data.isPrefabPresentInResource = true;
                        string faceSpritepath = "CharacterSprites/character/" + data.faceSpriteName;
                        ResourceRequest req = Resources.LoadAsync<Sprite>(faceSpritepath);
                        yield return req;
                        data.m_faceSprite = req.asset as Sprite;
                    }
                }
            }
            // Waits one fixed update after the last card before the readiness checks can report
            // true.
            yield return new WaitForFixedUpdate();
            isLoadingInProgress = false;
        }

        /// <summary>
        /// Joins the IDs of all default cards with commas, in dictionary enumeration order,
        /// matching the ID list format parsed during loading. Defaults 3 and 7 give "3,7"; no
        /// defaults give an empty string.
        /// </summary>
        public string getDefalutCharacterString () {
            string characterList_ = string.Empty;
            string delimeter_ = ",";
            foreach (KeyValuePair<int, NordaVelCharacterDetailsStruct> entry in m_characterListMap) {
                if (entry.Value.isdefault) {
                    characterList_ += entry.Key.ToString() + delimeter_;
                }
            }

            if (characterList_.Length > 0) {
                // Drops the trailing comma left by the loop.
                characterList_ = characterList_.Remove(characterList_.Length - 1);
            }
            return characterList_;
        }

        private void addCharacterToList (List<int> modifiedList_, int dataIdToAdd) {
            if (!modifiedList_.Contains(dataIdToAdd)) {
                modifiedList_.Add(dataIdToAdd);
            }
        }

        /// <summary>
        /// Spell elements and cards with HandType.Nothing go into no list.
        /// </summary>
        private void createLists (NordaVelCharacterDetailsStruct data) {
            if (data.elementType == ElementType.CHARACTER) {
                if (data.m_combName == HandType.Trail) {
                    addCharacterToList(trailCharIdList, data.m_charID);
                } else if (data.m_combName == HandType.PureSequence) {
                    addCharacterToList(pureSequenceCharIdList, data.m_charID);
                } else if (data.m_combName == HandType.Sequence) {
                    addCharacterToList(sequenceCharIdList, data.m_charID);
                } else if (data.m_combName == HandType.Color) {
                    addCharacterToList(coloueCharIdList, data.m_charID);
                } else if (data.m_combName == HandType.Pair) {
                    addCharacterToList(pairCharIdList, data.m_charID);
                } else if (data.m_combName == HandType.HighCard) {
                    addCharacterToList(highcardCharIdList, data.m_charID);
                }
            }
        }

        /// <summary>
        /// Remove then Add replaces the entry whether or not the ID existed. The hand lists are not
        /// touched, so a new ID appears in no list.
        /// </summary>
        public void UpdateCharacterData (NordaVelCharacterDetailsStruct data) {
            m_characterListMap.Remove(data.m_charID);
            m_characterListMap.Add(data.m_charID, data);

            if (OnCharacterUpdated != null) {
                OnCharacterUpdated(this, new TalkEventArgs.GenericEventArgs1<int>(data.m_charID));
            }
        }

        /// <summary>
        /// Copies the upgrade fields into the stored object in place. The sound plays only when the
        /// ID is known, while OnCharacterUpdated fires in either case.
        /// </summary>
        public void UpdateCharacterData (UpgradeCardInfoStruct updatedData) {
            NordaVelCharacterDetailsStruct _characterStruct;
            if (m_characterListMap.TryGetValue(updatedData.m_charID, out _characterStruct)) {
				AudioManager.getInstance().playCharacterUpgradeSound();
                _characterStruct.m_currentXP = updatedData.m_currentXP;
                _characterStruct.m_targetXP = updatedData.m_targetXP;
                _characterStruct.m_level = updatedData.m_level;
                _characterStruct.m_upgradevalue = updatedData.m_upgradevalue;
                _characterStruct.m_health = updatedData.m_health;
                _characterStruct.m_speed = updatedData.m_speed;
                _characterStruct.m_attack = updatedData.m_attack;

                _characterStruct.m_incSpeed = updatedData.m_incSpeed;
                _characterStruct.m_incHealth = updatedData.m_incHealth;
                _characterStruct.m_incattack = updatedData.m_incattack;

                _characterStruct.spellFactor = updatedData.spell_factor;
                _characterStruct.factorName = updatedData.factorName;
                _characterStruct.spellIncFactor = updatedData.spell_incFactor;
                _characterStruct.spellDuration = updatedData.spell_duration;
                _characterStruct.spellRange = updatedData.spell_Range;
            }

            if (OnCharacterUpdated != null) {
                OnCharacterUpdated(this, new TalkEventArgs.GenericEventArgs1<int>(updatedData.m_charID));
            }
        }

        /// <summary>
        /// Stores value_ by exact type match: GameObject sets the prefab and Sprite sets the face
        /// sprite. Other types and unknown IDs change nothing, and a value not of the stated type
        /// is stored as null.
        /// </summary>
        public void setPrefab (int id, System.Object value_, Type m_type_) {
            NordaVelCharacterDetailsStruct _characterStruct;
            if (m_characterListMap.TryGetValue (id, out _characterStruct)) {
                if (m_type_ == typeof(GameObject)) {
                    _characterStruct.m_prefab = value_ as GameObject;
                } else if (m_type_ == typeof(Sprite)) {
                    _characterStruct.m_faceSprite = value_ as Sprite;
                }
            }
        }

        public void setFaceSprite (int id, Sprite value_) {
            NordaVelCharacterDetailsStruct _characterStruct;
            if (m_characterListMap.TryGetValue (id, out _characterStruct)) {
                _characterStruct.m_faceSprite = value_;
            }
        }

        /// <summary>
        /// Clears isdefault on every card in the same hand list first, so with value true the
        /// chosen card ends up as the only default of its hand. An unknown ID falls back to the
        /// trail list, which is then cleared.
        /// </summary>
        public void setCharacterDefault (int id, bool value) {
            List<int> listToUpdate = getCardList(id);
            resetCardset(listToUpdate);
            NordaVelCharacterDetailsStruct _characterStruct;
            if (m_characterListMap.TryGetValue(id, out _characterStruct)) {
                _characterStruct.isdefault = value;
            }
        }

        /// <summary>
        /// Returns the live list, not a copy. Any ID whose hand is not one of the six, including an
        /// unknown ID, gets the trail list.
        /// </summary>
        public List<int> getCardList (int id) {
            switch (GetCombName(id)) {
                case HandType.Trail:
                    return trailCharIdList;
                case HandType.PureSequence:
                    return pureSequenceCharIdList;
                case HandType.Sequence:
                    return sequenceCharIdList;
                case HandType.Color:
                    return coloueCharIdList;
                case HandType.Pair:
                    return pairCharIdList;
                case HandType.HighCard:
                    return highcardCharIdList;
            }
            return trailCharIdList;
        }

        private void resetCardset (List<int> cards) {
            NordaVelCharacterDetailsStruct _characterStruct;
            for (int i = 0; i < cards.Count; i++) {
                if (m_characterListMap.TryGetValue(cards[i], out _characterStruct)) {
                    _characterStruct.isdefault = false;
                }
            }
        }

        public bool GetCharacterState (int id) {
            NordaVelCharacterDetailsStruct _characterStruct;
            bool status = false;
            if (m_characterListMap.TryGetValue(id, out _characterStruct)) {
                status = _characterStruct.isdefault;
            }
            return status;
        }

        public string GetCharacterName (int id) {
            NordaVelCharacterDetailsStruct _characterStruct;
            string name = string.Empty;
            if (m_characterListMap.TryGetValue(id, out _characterStruct)) {
                name = _characterStruct.m_name;
            }
            return name;
        }

        /// <summary>
        /// An unknown ID reports arena 1, not 0.
        /// </summary>
        public int GetUnlockArena (int id) {
            NordaVelCharacterDetailsStruct _characterStruct;
            int arenaId = 1;
            if (m_characterListMap.TryGetValue(id, out _characterStruct)) {
                arenaId = _characterStruct.unlockArena;
            }
            return arenaId;
        }

        public string GetCharacterImageName (int id) {
            NordaVelCharacterDetailsStruct _characterStruct;
            string imageId = string.Empty;
            if (m_characterListMap.TryGetValue(id, out _characterStruct)) {
                imageId = _characterStruct.m_ImgId;
            }
            return imageId;
        }

        public string GetCharacterType (int id) {
            NordaVelCharacterDetailsStruct _characterStruct;
            string m_type = string.Empty;
            if (m_characterListMap.TryGetValue(id, out _characterStruct)) {
                m_type = _characterStruct.m_type;
            }
            return m_type;
        }

        public HandType GetCombName (int id) {
            NordaVelCharacterDetailsStruct _characterStruct;
            HandType combName = HandType.Nothing;
            if (m_characterListMap.TryGetValue(id, out _characterStruct)) {
                combName = _characterStruct.m_combName;
            }
            return combName;
        }

        public int GetCharacterLevel (int id) {
            NordaVelCharacterDetailsStruct _characterStruct;
            int name = 0;
            if (m_characterListMap.TryGetValue(id, out _characterStruct)) {
                name = _characterStruct.m_level;
            }
            return name;
        }

        public int GetCharacterAmrit (int id) {
            NordaVelCharacterDetailsStruct _characterStruct;
            int name = 0;
            if (m_characterListMap.TryGetValue(id, out _characterStruct)) {
                name = _characterStruct.m_amrit;
            }
            return name;
        }

        public int GetCharacterCurrentXP (int id) {
            NordaVelCharacterDetailsStruct _characterStruct;
            int name = 0;
            if (m_characterListMap.TryGetValue(id, out _characterStruct)) {
                name = _characterStruct.m_currentXP;
            }
            return name;
        }

        public int GetCharacterTargetXP (int id) {
            NordaVelCharacterDetailsStruct _characterStruct;
            int name = 0;
            if (m_characterListMap.TryGetValue(id, out _characterStruct)) {
                name = _characterStruct.m_targetXP;
            }
            return name;
        }

        public int GetCharacterHealth (int id) {
            NordaVelCharacterDetailsStruct _characterStruct;
            int name = 0;
            if (m_characterListMap.TryGetValue(id, out _characterStruct)) {
                name = _characterStruct.m_health;
            }
            return name;
        }

        /// <summary>
        /// Gives an empty string for an unknown ID, otherwise the ToString text of the lock state.
        /// </summary>
        public string GetCharacterLockedState (int id) {
            NordaVelCharacterDetailsStruct _characterStruct;
            string state = string.Empty;
            if (m_characterListMap.TryGetValue(id, out _characterStruct)) {
                state = _characterStruct.m_lockState.ToString();
            }
            return state;
        }

        public int GetCharacterAttack (int id) {
            NordaVelCharacterDetailsStruct _characterStruct;
            int name = 0;
            if (m_characterListMap.TryGetValue(id, out _characterStruct)) {
                name = _characterStruct.m_attack;
            }
            return name;
        }

        public int GetCharacterSpeed (int id) {
            NordaVelCharacterDetailsStruct _characterStruct;
            int name = 0;
            if (m_characterListMap.TryGetValue(id, out _characterStruct)) {
                name = _characterStruct.m_speed;
            }
            return name;
        }

        public int GetSpellfactor (int id) {
            NordaVelCharacterDetailsStruct _characterStruct;
            int name = 0;
            if (m_characterListMap.TryGetValue(id, out _characterStruct)) {
                name = _characterStruct.spellFactor;
            }
            return name;
        }

        public string GetfactorName (int id) {
            NordaVelCharacterDetailsStruct _characterStruct;
            string name = string.Empty;
            if (m_characterListMap.TryGetValue(id, out _characterStruct)) {
                name = _characterStruct.factorName;
            }
            return name;
        }

        public int GetCharacterIncrementalHealth (int id) {
            NordaVelCharacterDetailsStruct _characterStruct;
            int name = 0;
            if (m_characterListMap.TryGetValue(id, out _characterStruct)) {
                name = _characterStruct.m_incHealth;
            }
            return name;
        }

        public int GetCharacterIncrementalAttack (int id) {
            NordaVelCharacterDetailsStruct _characterStruct;
            int name = 0;
            if (m_characterListMap.TryGetValue(id, out _characterStruct)) {
                name = _characterStruct.m_incattack;
            }
            return name;
        }

        public int GetCharacterIncrementalSpeed (int id) {
            NordaVelCharacterDetailsStruct _characterStruct;
            int name = 0;
            if (m_characterListMap.TryGetValue(id, out _characterStruct)) {
                name = _characterStruct.m_incSpeed;
            }
            return name;
        }

        public int GetSpellIncrementalFactor (int id) {
            NordaVelCharacterDetailsStruct _characterStruct;
            int name = 0;
            if (m_characterListMap.TryGetValue(id, out _characterStruct)) {
                name = _characterStruct.spellIncFactor;
            }
            return name;
        }

        /// <summary>
        /// An unknown ID reports CHARACTER, so this value cannot tell it apart from a real
        /// character; IsElementSpell also returns false for it.
        /// </summary>
        public ElementType GetElementType (int id) {
            NordaVelCharacterDetailsStruct _characterStruct;
            ElementType name = ElementType.CHARACTER;
            if (m_characterListMap.TryGetValue(id, out _characterStruct)) {
                name = _characterStruct.elementType;
            }
            return name;
        }

        public string GetCharacterUpgradeValue (int id) {
            NordaVelCharacterDetailsStruct _characterStruct;
            string name = string.Empty;
            if (m_characterListMap.TryGetValue(id, out _characterStruct)) {
                name = _characterStruct.m_upgradevalue;
            }
            return name;
        }

        public string GetCharacterCardInfo (int id) {
            NordaVelCharacterDetailsStruct _characterStruct;
            string name = string.Empty;
            if (m_characterListMap.TryGetValue(id, out _characterStruct)) {
                name = _characterStruct.m_infoText;
            }
            return name;
        }

        /// <summary>
        /// Returns the card's own list, so changes made by the caller alter the stored card. An
        /// unknown ID gets a new empty list.
        /// </summary>
        public List<int> GetCharacterCardIndex (int id) {
            NordaVelCharacterDetailsStruct _characterStruct;
            List<int> name = new List<int>();
            if (m_characterListMap.TryGetValue(id, out _characterStruct)) {
                name = _characterStruct.m_cardIndex;
            }
            return name;
        }

        public string GetCharacterHandRank (int id) {
            NordaVelCharacterDetailsStruct _characterStruct;
            string combName = string.Empty;
            if (m_characterListMap.TryGetValue(id, out _characterStruct)) {
                combName = _characterStruct.m_DisplayHandRank;
            }
            return combName;
        }

        public int GetSpellDuration (int id) {
            NordaVelCharacterDetailsStruct _characterStruct;
            int prefabObj = 0;
            if (m_characterListMap.TryGetValue(id, out _characterStruct)) {
                prefabObj = _characterStruct.spellDuration;
            }
            return prefabObj;
        }

        public int GetSpellRange (int id) {
            NordaVelCharacterDetailsStruct _characterStruct;
            int prefabObj = 0;
            if (m_characterListMap.TryGetValue(id, out _characterStruct)) {
                prefabObj = _characterStruct.spellRange;
            }
            return prefabObj;
        }
        /// <summary>
        /// Loads the character image from resource.
        /// </summary>
        /// <returns>The character image from resource.</returns>
        /// <param name="strCharImage">String character image.</param>
        private Sprite loadCharacterImageFromResource (string strCharImage) {
            // Loads synchronously from the same folder the coroutine uses for face sprites, and
            // returns null when no sprite exists there.
            string strPath = "CharacterSprites/character/" + strCharImage;
            Sprite faceSprite = Resources.Load<Sprite>(strPath);
            return faceSprite;
        }

        /// <summary>
        /// An unknown ID gets the app's default sprite rather than null, but a known card whose
        /// sprite failed to load returns null.
        /// </summary>
        public Sprite GetCharacterImage (int id) {
            NordaVelCharacterDetailsStruct _characterStruct;
            if (m_characterListMap.TryGetValue (id, out _characterStruct)) {
                return _characterStruct.m_faceSprite;
            }
            return MainApplication.mApp.defaultImageSprite;
        }

        public GameObject getCharacterPrefab (int id) {
            NordaVelCharacterDetailsStruct _characterStruct;
            GameObject prefabObj = null;
            if (m_characterListMap.TryGetValue (id, out _characterStruct)) {
                prefabObj = _characterStruct.m_prefab;
            }
            return prefabObj;
        }

        public string getPrefabName (int id) {
            NordaVelCharacterDetailsStruct _characterStruct;
            if (m_characterListMap.TryGetValue (id, out _characterStruct)) {
                return _characterStruct.prefabName;
            }
            return string.Empty;
        }

        public bool IsElementSpell (int id) {
            NordaVelCharacterDetailsStruct _characterStruct;
            if (m_characterListMap.TryGetValue (id, out _characterStruct)) {
                return (_characterStruct.elementType == ElementType.SPELL);
            }
            return false;
        }

        /// <summary>
        /// Clears the current dictionary before resetCharacterCompleteMap replaces it, so
        /// references from GetCharacterCompleteMap taken earlier are emptied as well.
        /// </summary>
        public void clearAll () {
            m_characterListMap.Clear ();
            resetCharacterCompleteMap();
        }

        public int getAllCharacterCount () {
            if (m_characterListMap != null) {
                return m_characterListMap.Count;
            }
            return 0;
        }

        public void FireOnChangeDefaultCard (int id) {
            if (OnDefaultCharacterChanged != null) {
                OnDefaultCharacterChanged (this, new TalkEventArgs.GenericEventArgs1<int> (id));
            }
        }

        /// <summary>
        /// Uses the enum name except for the two multi-word hands. Trail gives "Trail", HighCard
        /// gives "High Card", and an unknown ID gives "Nothing".
        /// </summary>
        public string GetCombinationDisplayName (int id) {
            HandType _combination = GetCombName(id);
            string _displayHandRank = _combination.ToString();
            switch (_combination) {
                case HandType.HighCard:
                    _displayHandRank = "High Card";
                    break;
                case HandType.PureSequence:
                    _displayHandRank = "Pure Sequence";
                    break;
            }
            return _displayHandRank;
        }


        // Character Has to be greater than 1
        private void setChestUnlockState (List<NordaVelCharacterDetailsStruct> data) {
            // Stops at the first card with XP above 1, marking the chest unlocked and open and
            // storing "false" under FirstWinChest. Until then, each card with XP of 1 or less
            // marks it locked and stores "true", and marks it closed only if that card's level is
            // 1 or less. XPs [0, 1, 5] end unlocked, [0, 1] stays locked, and an empty list
            // changes nothing.
            foreach (NordaVelCharacterDetailsStruct character_ in data) {
                if (character_.m_currentXP <= 1) {
                    setChestUnlockState(false);
                    PlayerPrefs.SetString("FirstWinChest", "true");
                    if (character_.m_level <= 1) {
                        setOpenFirstChest(false);
                    }
                } else {
                    setChestUnlockState(true);
                    PlayerPrefs.SetString("FirstWinChest", "false");
                    setOpenFirstChest(true);
                    break;
                }
            }
        }

        public void setOpenFirstChest (bool value) {
            isFirstChestOpen = value;
        }

        public bool getFirstChestOpenState () {
            return isFirstChestOpen;
        }

        public void setChestUnlockState (bool state) {
            firstChestUnlocked = state;
        }

        public bool getUnlockState () {
            return firstChestUnlocked;
        }
    }
}
