/*
 * Builds the shop's card collection popup as a scrolling grid of two-card rows grouped by rarity,
 * with a separator object between rarity groups. SetCardsLists must run first: it splits the full
 * card list into a static per-rarity dictionary shared by every popup instance. Init then
 * registers the four rarity selector buttons and builds the rows in descending rarity, from gold
 * to green. Finally it hands the separator positions back to the same scrolling selector
 * component. Rows are created once per popup instance, because both creation methods do nothing
 * when _allPopupObjects is already set.
 */
using APIJSON.SHOP.CARDHOLDER;
using System.Collections.Generic;
using UnityEngine;

public class ShopCardsCollectionPopup : AMPopupStandard {
    #region Variables
    [Header("Cards Collection Prefabs")]
    [SerializeField] GameObject _greenCardPrefab;
    [SerializeField] GameObject _bronzeCardPrefab;
    [SerializeField] GameObject _silverCardPrefab;
    [SerializeField] GameObject _goldCardPrefab;
    [SerializeField] GameObject _separator;

    [Header("Links")]
    [SerializeField] UIGrid _gridContainer;
    [SerializeField] ScrollingButtonSelectors _scrollingButtonSelectors;
    [SerializeField] ButtonSelector _goldCardsButtonSelector;
    [SerializeField] ButtonSelector _silverCardsButtonSelector;
    [SerializeField] ButtonSelector _bronzeCardsButtonSelector;
    [SerializeField] ButtonSelector _greenCardsButtonSelector;

    /// <summary>
    /// Static, so it is filled once and shared by every popup instance; each of the four rarity
    /// keys maps to that rarity's cards in their original list order.
    /// </summary>
    static Dictionary<CardRarity, List<APIJSON.SHOP.CARDHOLDER.CardHolderBonus>> _allCardsDictionary = null;

    /// <summary>
    /// Grid children in creation order, both card rows and separators; the descending build reads
    /// separator positions back by index from this list.
    /// </summary>
    List<GameObject> _allPopupObjects;
    #endregion

    #region Set Cards Objects
    #region Initialization
    /// <summary>
    /// Only the first call has any effect: once the dictionary exists, later lists are ignored, so
    /// changed card data is not picked up. A rarity with no cards still gets a key with an empty
    /// list, so the creation methods can index all four keys.
    /// </summary>
    public static void SetCardsLists(List<APIJSON.SHOP.CARDHOLDER.CardHolderBonus> allCardsList) {
        if (_allCardsDictionary == null) {
            _allCardsDictionary = new Dictionary<CardRarity, List<APIJSON.SHOP.CARDHOLDER.CardHolderBonus>>(allCardsList.Count);
            _allCardsDictionary.Add(CardRarity.Common, allCardsList.FindAll(x => x.rarity == CardRarity.Common));
            _allCardsDictionary.Add(CardRarity.Bronze, allCardsList.FindAll(x => x.rarity == CardRarity.Bronze));
            _allCardsDictionary.Add(CardRarity.Silver, allCardsList.FindAll(x => x.rarity == CardRarity.Silver));
            _allCardsDictionary.Add(CardRarity.Gold, allCardsList.FindAll(x => x.rarity == CardRarity.Gold));
        }
    }

    /// <summary>
    /// The dictionary must already be filled by SetCardsLists, or the creation step fails when it
    /// reads _allCardsDictionary.
    /// </summary>
    public override void Init() {
        base.Init();

        // The loader is shown and hidden around a synchronous build, so all row creation happens
        // between these two calls within the same frame.
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");

        RegisterButtonActions();
        CreateAllCardObjectsDescendingRarity();

        FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);
    }
    #endregion

    #region Navigation Buttons
    void RegisterButtonActions() {
        // The order here (gold, silver, bronze, green) matches the order of the separator
        // positions passed in CreateAllCardObjectsDescendingRarity, so the two lists must be
        // reordered together.
        List<ButtonSelector> buttonSelectors = new List<ButtonSelector>(4) {
            _goldCardsButtonSelector,
            _silverCardsButtonSelector,
            _bronzeCardsButtonSelector,
            _greenCardsButtonSelector
        };

        _scrollingButtonSelectors.InitializeSelectors(buttonSelectors);
    }

    void GoToSpecificCardRarityPosition(ButtonSelector buttonSelector, int separatorIndex) {
    }
    #endregion

    #region Cards Creation Handling
    /// <summary>
    /// Each rarity group becomes ceil(n/2) row objects, each showing up to two cards and followed
    /// by a separator, except after the last (green) group. For example, with 5 gold cards, rows
    /// are created at i = 0, 2 and 4 at indices 0 to 2, the third row hides its second card, and
    /// the gold separator lands at index 3.
    /// </summary>
    void CreateAllCardObjectsDescendingRarity() {
        // Guards against building a second set of rows when Init runs again on the same instance.
        if (_allPopupObjects == null) {
            _allPopupObjects = new List<GameObject>(_allCardsDictionary.Values.Count);

            bool isAircraftSkin;
            // currentCount always equals _allPopupObjects.Count before each Add, so it doubles as
            // the index of the object just added; every Add must be followed by an increment to
            // keep the two in step.
            int goldCardsIndex, silverCardsIndex, bronzeCardsIndex, currentCount = 0;
            for (int i = 0; i < _allCardsDictionary[CardRarity.Gold].Count; i++) {
                // Only even indices start a row; the odd card i + 1 is placed into that same row
                // as its second slot.
                if (i % 2 == 0) {
                    _allPopupObjects.Add(NGUITools.AddChild(_gridContainer.transform, _goldCardPrefab));

                    // Cards with a non-empty aircraftPath are treated as aircraft skins and
                    // identified by that path; all others are identified by their slug.
                    isAircraftSkin = !string.IsNullOrEmpty(_allCardsDictionary[CardRarity.Gold][i].aircraftPath);
                    _allPopupObjects[currentCount].GetComponent<CardInCollection>().InitializeFirstCard(isAircraftSkin, isAircraftSkin ? _allCardsDictionary[CardRarity.Gold][i].aircraftPath : _allCardsDictionary[CardRarity.Gold][i].slug, _allCardsDictionary[CardRarity.Gold][i].label);
                    // True when a partner card exists; for an odd-sized group, the last row has no
                    // partner and its second slot is hidden instead.
                    if (_allCardsDictionary[CardRarity.Gold].Count > i + 1) {
                        isAircraftSkin = !string.IsNullOrEmpty(_allCardsDictionary[CardRarity.Gold][i + 1].aircraftPath);
                        _allPopupObjects[currentCount].GetComponent<CardInCollection>().InitializeSecondCard(isAircraftSkin, isAircraftSkin ? _allCardsDictionary[CardRarity.Gold][i + 1].aircraftPath : _allCardsDictionary[CardRarity.Gold][i + 1].slug, _allCardsDictionary[CardRarity.Gold][i + 1].label);
                    } else {
                        _allPopupObjects[currentCount].GetComponent<CardInCollection>().HideSecondCard();
                    }

                    // Advances the index for each row only, so it moves by one for every two
                    // cards.
                    currentCount++;
                }
            }
            // The separator is added even when the gold group is empty, so the group layout keeps
            // the same shape whatever the card counts are.
            _allPopupObjects.Add(NGUITools.AddChild(_gridContainer.transform, _separator));
            // Records the list index of the separator that ends the gold group; with 5 gold cards
            // this is 3.
            goldCardsIndex = currentCount;
            currentCount++;

            for (int i = 0; i < _allCardsDictionary[CardRarity.Silver].Count; i++) {
                if (i % 2 == 0) {
                    _allPopupObjects.Add(NGUITools.AddChild(_gridContainer.transform, _silverCardPrefab));

                    isAircraftSkin = !string.IsNullOrEmpty(_allCardsDictionary[CardRarity.Silver][i].aircraftPath);
                    _allPopupObjects[currentCount].GetComponent<CardInCollection>().InitializeFirstCard(isAircraftSkin, isAircraftSkin ? _allCardsDictionary[CardRarity.Silver][i].aircraftPath : _allCardsDictionary[CardRarity.Silver][i].slug, _allCardsDictionary[CardRarity.Silver][i].label);
                    if (_allCardsDictionary[CardRarity.Silver].Count > i + 1) {
                        isAircraftSkin = !string.IsNullOrEmpty(_allCardsDictionary[CardRarity.Silver][i + 1].aircraftPath);
                        _allPopupObjects[currentCount].GetComponent<CardInCollection>().InitializeSecondCard(isAircraftSkin, isAircraftSkin ? _allCardsDictionary[CardRarity.Silver][i + 1].aircraftPath : _allCardsDictionary[CardRarity.Silver][i + 1].slug, _allCardsDictionary[CardRarity.Silver][i + 1].label);
                    } else {
                        _allPopupObjects[currentCount].GetComponent<CardInCollection>().HideSecondCard();
                    }

                    currentCount++;
                }
            }
            _allPopupObjects.Add(NGUITools.AddChild(_gridContainer.transform, _separator));
            // Same pattern for silver: with 5 gold and 3 silver, silver rows sit at indices 4 and
            // 5 and this separator index is 6.
            silverCardsIndex = currentCount;
            currentCount++;

            for (int i = 0; i < _allCardsDictionary[CardRarity.Bronze].Count; i++) {
                if (i % 2 == 0) {
                    _allPopupObjects.Add(NGUITools.AddChild(_gridContainer.transform, _bronzeCardPrefab));

                    isAircraftSkin = !string.IsNullOrEmpty(_allCardsDictionary[CardRarity.Bronze][i].aircraftPath);
                    _allPopupObjects[currentCount].GetComponent<CardInCollection>().InitializeFirstCard(isAircraftSkin, isAircraftSkin ? _allCardsDictionary[CardRarity.Bronze][i].aircraftPath : _allCardsDictionary[CardRarity.Bronze][i].slug, _allCardsDictionary[CardRarity.Bronze][i].label);
                    if (_allCardsDictionary[CardRarity.Bronze].Count > i + 1) {
                        isAircraftSkin = !string.IsNullOrEmpty(_allCardsDictionary[CardRarity.Bronze][i + 1].aircraftPath);
                        _allPopupObjects[currentCount].GetComponent<CardInCollection>().InitializeSecondCard(isAircraftSkin, isAircraftSkin ? _allCardsDictionary[CardRarity.Bronze][i + 1].aircraftPath : _allCardsDictionary[CardRarity.Bronze][i + 1].slug, _allCardsDictionary[CardRarity.Bronze][i + 1].label);
                    } else {
                        _allPopupObjects[currentCount].GetComponent<CardInCollection>().HideSecondCard();
                    }

                    currentCount++;
                }
            }
            // With the counts above plus 1 bronze card, the single bronze row is index 7, this
            // separator is index 8, and green rows start at index 9.
            _allPopupObjects.Add(NGUITools.AddChild(_gridContainer.transform, _separator));
            bronzeCardsIndex = currentCount;
            currentCount++;

            // No separator follows the green group, so the grid ends on the last green row.
            for (int i = 0; i < _allCardsDictionary[CardRarity.Common].Count; i++) {
                if (i % 2 == 0) {
                    _allPopupObjects.Add(NGUITools.AddChild(_gridContainer.transform, _greenCardPrefab));

                    isAircraftSkin = !string.IsNullOrEmpty(_allCardsDictionary[CardRarity.Common][i].aircraftPath);
                    _allPopupObjects[currentCount].GetComponent<CardInCollection>().InitializeFirstCard(isAircraftSkin, isAircraftSkin ? _allCardsDictionary[CardRarity.Common][i].aircraftPath : _allCardsDictionary[CardRarity.Common][i].slug, _allCardsDictionary[CardRarity.Common][i].label);
                    if (_allCardsDictionary[CardRarity.Common].Count > i + 1) {
                        isAircraftSkin = !string.IsNullOrEmpty(_allCardsDictionary[CardRarity.Common][i + 1].aircraftPath);
                        _allPopupObjects[currentCount].GetComponent<CardInCollection>().InitializeSecondCard(isAircraftSkin, isAircraftSkin ? _allCardsDictionary[CardRarity.Common][i + 1].aircraftPath : _allCardsDictionary[CardRarity.Common][i + 1].slug, _allCardsDictionary[CardRarity.Common][i + 1].label);
                    } else {
                        _allPopupObjects[currentCount].GetComponent<CardInCollection>().HideSecondCard();
                    }

                    currentCount++;
                }
            }
            // Lays out the grid children first, so that the localPosition values read on the next
            // line reflect the final layout.
            _gridContainer.Reposition();
            // Four positions, one per selector in registration order: the top of the grid (zero),
            // then the separators ending the gold, silver and bronze groups. Each points at the
            // start of the next rarity group.
            _scrollingButtonSelectors.InitializeSeparatorPositions(new Vector3[] { Vector3.zero, _allPopupObjects[goldCardsIndex].transform.localPosition, _allPopupObjects[silverCardsIndex].transform.localPosition, _allPopupObjects[bronzeCardsIndex].transform.localPosition });
        }
    }

    /// <summary>
    /// Builds the same kind of rows in the reverse order, from green to gold. It records no
    /// separator indices, does not reposition the grid, and passes no positions to the scrolling
    /// selectors.
    /// </summary>
    void CreateAllCardObjectsAscendingRarity() {
        if (_allPopupObjects == null) {
            _allPopupObjects = new List<GameObject>(_allCardsDictionary.Values.Count);

            bool isAircraftSkin;
            int currentCount = 0;
            for (int i = 0; i < _allCardsDictionary[CardRarity.Common].Count; i++) {
                if (i % 2 == 0) {
                    _allPopupObjects.Add(NGUITools.AddChild(_gridContainer.transform, _greenCardPrefab));

                    isAircraftSkin = !string.IsNullOrEmpty(_allCardsDictionary[CardRarity.Common][i].aircraftPath);
                    _allPopupObjects[currentCount].GetComponent<CardInCollection>().InitializeFirstCard(isAircraftSkin, isAircraftSkin ? _allCardsDictionary[CardRarity.Common][i].aircraftPath : _allCardsDictionary[CardRarity.Common][i].slug, _allCardsDictionary[CardRarity.Common][i].label);
                    if (_allCardsDictionary[CardRarity.Common].Count > i + 1) {
                        isAircraftSkin = !string.IsNullOrEmpty(_allCardsDictionary[CardRarity.Common][i + 1].aircraftPath);
                        _allPopupObjects[currentCount].GetComponent<CardInCollection>().InitializeSecondCard(isAircraftSkin, isAircraftSkin ? _allCardsDictionary[CardRarity.Common][i + 1].aircraftPath : _allCardsDictionary[CardRarity.Common][i + 1].slug, _allCardsDictionary[CardRarity.Common][i + 1].label);
                    } else {
                        _allPopupObjects[currentCount].GetComponent<CardInCollection>().HideSecondCard();
                    }

                    currentCount++;
                }
            }
            // currentCount is bumped for separators too, keeping it equal to the list index used
            // by the next row.
            _allPopupObjects.Add(NGUITools.AddChild(_gridContainer.transform, _separator));
            currentCount++;

            for (int i = 0; i < _allCardsDictionary[CardRarity.Bronze].Count; i++) {
                if (i % 2 == 0) {
                    _allPopupObjects.Add(NGUITools.AddChild(_gridContainer.transform, _bronzeCardPrefab));

                    isAircraftSkin = !string.IsNullOrEmpty(_allCardsDictionary[CardRarity.Bronze][i].aircraftPath);
                    _allPopupObjects[currentCount].GetComponent<CardInCollection>().InitializeFirstCard(isAircraftSkin, isAircraftSkin ? _allCardsDictionary[CardRarity.Bronze][i].aircraftPath : _allCardsDictionary[CardRarity.Bronze][i].slug, _allCardsDictionary[CardRarity.Bronze][i].label);
                    if (_allCardsDictionary[CardRarity.Bronze].Count > i + 1) {
                        isAircraftSkin = !string.IsNullOrEmpty(_allCardsDictionary[CardRarity.Bronze][i + 1].aircraftPath);
                        _allPopupObjects[currentCount].GetComponent<CardInCollection>().InitializeSecondCard(isAircraftSkin, isAircraftSkin ? _allCardsDictionary[CardRarity.Bronze][i + 1].aircraftPath : _allCardsDictionary[CardRarity.Bronze][i + 1].slug, _allCardsDictionary[CardRarity.Bronze][i + 1].label);
                    } else {
                        _allPopupObjects[currentCount].GetComponent<CardInCollection>().HideSecondCard();
                    }

                    currentCount++;
                }
            }
            _allPopupObjects.Add(NGUITools.AddChild(_gridContainer.transform, _separator));
            currentCount++;

            for (int i = 0; i < _allCardsDictionary[CardRarity.Silver].Count; i++) {
                if (i % 2 == 0) {
                    _allPopupObjects.Add(NGUITools.AddChild(_gridContainer.transform, _silverCardPrefab));

                    isAircraftSkin = !string.IsNullOrEmpty(_allCardsDictionary[CardRarity.Silver][i].aircraftPath);
                    _allPopupObjects[currentCount].GetComponent<CardInCollection>().InitializeFirstCard(isAircraftSkin, isAircraftSkin ? _allCardsDictionary[CardRarity.Silver][i].aircraftPath : _allCardsDictionary[CardRarity.Silver][i].slug, _allCardsDictionary[CardRarity.Silver][i].label);
                    if (_allCardsDictionary[CardRarity.Silver].Count > i + 1) {
                        isAircraftSkin = !string.IsNullOrEmpty(_allCardsDictionary[CardRarity.Silver][i + 1].aircraftPath);
                        _allPopupObjects[currentCount].GetComponent<CardInCollection>().InitializeSecondCard(isAircraftSkin, isAircraftSkin ? _allCardsDictionary[CardRarity.Silver][i + 1].aircraftPath : _allCardsDictionary[CardRarity.Silver][i + 1].slug, _allCardsDictionary[CardRarity.Silver][i + 1].label);
                    } else {
                        _allPopupObjects[currentCount].GetComponent<CardInCollection>().HideSecondCard();
                    }

                    currentCount++;
                }
            }
            // This separator is followed by the gold group, and no separator is added after it, so
            // the list ends on the last gold row.
            _allPopupObjects.Add(NGUITools.AddChild(_gridContainer.transform, _separator));
            currentCount++;

            for (int i = 0; i < _allCardsDictionary[CardRarity.Gold].Count; i++) {
                if (i % 2 == 0) {
                    _allPopupObjects.Add(NGUITools.AddChild(_gridContainer.transform, _goldCardPrefab));

                    isAircraftSkin = !string.IsNullOrEmpty(_allCardsDictionary[CardRarity.Gold][i].aircraftPath);
                    _allPopupObjects[currentCount].GetComponent<CardInCollection>().InitializeFirstCard(isAircraftSkin, isAircraftSkin ? _allCardsDictionary[CardRarity.Gold][i].aircraftPath : _allCardsDictionary[CardRarity.Gold][i].slug, _allCardsDictionary[CardRarity.Gold][i].label);
                    if (_allCardsDictionary[CardRarity.Gold].Count > i + 1) {
                        isAircraftSkin = !string.IsNullOrEmpty(_allCardsDictionary[CardRarity.Gold][i + 1].aircraftPath);
                        _allPopupObjects[currentCount].GetComponent<CardInCollection>().InitializeSecondCard(isAircraftSkin, isAircraftSkin ? _allCardsDictionary[CardRarity.Gold][i + 1].aircraftPath : _allCardsDictionary[CardRarity.Gold][i + 1].slug, _allCardsDictionary[CardRarity.Gold][i + 1].label);
                    } else {
                        _allPopupObjects[currentCount].GetComponent<CardInCollection>().HideSecondCard();
                    }

                    currentCount++;
                }
            }
        }
    }
    #endregion
    #endregion
}
