/*
 * Loads the current patient's therapy programs from the server and lays them out as cards, two per
 * column, inside a vertical layout. A search filters the cached list by the second field of each
 * entry. Start and RefreshLists request the list through LocationPointer.connectionTimeoutHandler.
 * The reply arrives in ResultHandlerListTherapyPrograms, which caches the raw entries in
 * currentTPs and rebuilds the layout. CallSearch rebuilds the layout from that cache without
 * another request, so it only works after a reply has arrived; _column and _columnCounter track
 * the columns being filled and are reset by every rebuild.
 */
using Control;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Main
{
    public class TherapyProgramList : MonoBehaviour
    {
        /// <summary>
        /// Prefabs for a card and for a two-card column, plus the text shown when no program is
        /// listed.
        /// </summary>
        [SerializeField]
        private GameObject therapyProgram, therapyProgramColumn, _noTherapyProgrammsText;
        [SerializeField]
        private GameObject verticalTpLayout;
        
        [SerializeField]
        private TMP_InputField searchField;

        [SerializeField]
        private Button addTherapyProgramButton;

        [SerializeField]
        private GameObject loading;

        /// <summary>
        /// Columns created by the current rebuild, in layout order; _columnCounter indexes the one
        /// being filled.
        /// </summary>
        private List<GameObject> _column;
        /// <summary>
        /// Raw tab-separated entries from the last reply, reused by CallSearch; stays null until
        /// the first reply arrives and is empty after a blank reply.
        /// </summary>
        private string[] currentTPs;

        /// <summary>
        /// Registers the instance in LocationPointer, then requests the programs; the loading
        /// indicator stays on until the reply handler hides it.
        /// </summary>
        void Start()
        {
            LocationPointer.therapyProgramList = this;
            if (loading != null)
            {
                loading.SetActive(true);
            }

            if (LocationPointer.currentPatient != null && !string.IsNullOrEmpty(LocationPointer.currentPatient.id))
            {
                LocationPointer.connectionTimeoutHandler.ListTherapyPrograms(LocationPointer.currentPatient.id, ResultHandlerListTherapyPrograms);
                addTherapyProgramButton.interactable = true;
            }
            else
            {
                // Without a patient, the add button is disabled only in offline mode; the online
                // error path leaves the button's state as it was.
                if (DBManager.IsOfflineModeActive)
                {
                    addTherapyProgramButton.interactable = false;
                    if (loading != null)
                    {
                        loading.SetActive(false);
                    }
                }
                else
                {
                    Debug.LogError("TherapyProgramList.Start: Current patient or patient ID is null/empty. Cannot list programs.");
                    if (loading != null)
                    {
                        loading.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the layout and requests the list again; unlike Start, it does not change the add
        /// button.
        /// </summary>
        public void RefreshLists()
        {
            if (loading != null)
            {
                loading.SetActive(true);
            }

            if (verticalTpLayout != null)
            {
                foreach (Transform child in verticalTpLayout.transform)
                {
                    Destroy(child.gameObject);
                }
            }

            _column?.Clear();
            _columnCounter = -1;

            if (LocationPointer.currentPatient != null && !string.IsNullOrEmpty(LocationPointer.currentPatient.id))
            {
                LocationPointer.connectionTimeoutHandler.ListTherapyPrograms(LocationPointer.currentPatient.id, ResultHandlerListTherapyPrograms);
            }
            else
            {
                Debug.LogError("TherapyProgramList.RefreshLists: Current patient or patient ID is null/empty. Cannot list programs.");
                if (loading != null)
                {
                    loading.SetActive(false);
                }
            }
        }

        /// <summary>
        /// -1 means no column exists yet; the first card raises it to 0 as column 0 is created.
        /// </summary>
        private int _columnCounter = -1;

        /// <summary>
        /// Callback for ListTherapyPrograms with one string, in which entries are separated by tabs
        /// and the fields within an entry by '|'.
        /// </summary>
        private void ResultHandlerListTherapyPrograms(string result)
        {
            // Hidden up front and shown again only for a blank reply, so a reply whose entries are
            // all skipped leaves an empty layout with the text hidden.
            _noTherapyProgrammsText.SetActive(false);
            if (loading != null)
            {
                loading.SetActive(false);
            }

            if (string.IsNullOrWhiteSpace(result))
            {
                Debug.LogWarning("TherapyProgramList.ResultHandler: Received null, empty, or whitespace result from server for patient programs.");
                currentTPs = new string[0];
                if (verticalTpLayout != null)
                {
                    foreach (Transform child in verticalTpLayout.transform)
                    {
                        Destroy(child.gameObject);
                    }
                }

                _column?.Clear();
                _columnCounter = -1;
                _noTherapyProgrammsText.SetActive(true);
                return;
            }

            string[] webResult = result.Split('\t');
            // Cached before any entry is validated, so CallSearch also sees malformed entries and
            // checks them itself.
            currentTPs = webResult;

            if (verticalTpLayout != null)
            {
                foreach (Transform child in verticalTpLayout.transform)
                {
                    Destroy(child.gameObject);
                }
            }
            _column = new List<GameObject>();
            _columnCounter = -1;
            // Counts only the cards actually instantiated, so malformed or failing entries do not
            // advance the two-per-column pairing.
            int placedCards = 0;

            for (int i = 0; i < webResult.Length; i++)
            {
                string singleProgramData = webResult[i];
                if (string.IsNullOrWhiteSpace(singleProgramData))
                {
                    Debug.LogWarning($"Skipping empty or whitespace program entry at webResult index {i}");
                    continue;
                }

                // Two cards per column: a new column starts whenever an even number of cards has
                // been placed, so skipped entries do not shift the pairing.
                if (placedCards % 2 == 0)
                {
                    _columnCounter++;
                    if (therapyProgramColumn != null && verticalTpLayout != null)
                    {
                        GameObject newColumn = Instantiate(therapyProgramColumn, verticalTpLayout.transform);
                        _column.Add(newColumn);
                    }
                    else
                    {
                        Debug.LogError("therapyProgramColumn or verticalTpLayout is not assigned in the Inspector.");
                        return;
                    }
                }

                // At least ten fields are needed; fields 0 to 9 go to TherapyProgram in order, and
                // any extra fields are ignored.
                string[] data = singleProgramData.Split('|');
                int expectedFields = 10;

                if (data.Length < expectedFields)
                {
                    Debug.LogError($"TherapyProgramList.ResultHandler: Malformed program data at webResult index {i}. Expected {expectedFields} fields after splitting by '|', but got {data.Length}. Data: \"{singleProgramData}\"");

                    // If this entry had just opened a new column and nothing was placed in it, the
                    // empty column is removed and the counter is stepped back. Example: for
                    // entries A, B, bad, C, cards A and B go into column 0; column 1 is opened for
                    // the bad entry and then removed, because placedCards is 2 and the column has
                    // no child; column 1 is then reopened for C.
                    if (_column.Count > 0 && _columnCounter >= 0 && _columnCounter < _column.Count && _column[_columnCounter].transform.childCount == 0)
                    {
                        if (placedCards % 2 == 0)
                        {
                            Destroy(_column[_columnCounter]);
                            _column.RemoveAt(_columnCounter);
                            _columnCounter--;
                        }
                    }
                    continue;
                }
                try
                {
                    // Keeps _column from being indexed when no column was created for this card.
                    if (_columnCounter < 0 || _columnCounter >= _column.Count)
                    {
                        Debug.LogError($"TherapyProgramList.ResultHandler: _columnCounter ({_columnCounter}) is out of bounds for _column list (Count: {_column.Count}). This might happen if column creation logic is misaligned with item processing. Skipping item at webResult index {i}.");
                        continue;
                    }

                    TherapyProgram tp = new TherapyProgram(
                       data[0], data[1], data[2], data[3], data[4], data[5], data[6], data[7], data[8], data[9]
                   );

                    if (therapyProgram != null && _column[_columnCounter] != null)
                    {
                        GameObject instantiatedCard = Instantiate(therapyProgram, _column[_columnCounter].transform);
                        // Incremented right after Instantiate, so a card whose SetData throws
                        // still counts and its column is kept.
                        placedCards++;
                        TherapyProgramButton tpButtonComponent = instantiatedCard.GetComponent<TherapyProgramButton>();
                        if (tpButtonComponent != null)
                        {
                            tpButtonComponent.SetData(tp);
                        }
                        else
                        {
                            Debug.LogError($"TherapyProgram prefab does not have a TherapyProgramButton component. Card at webResult index {i}.");
                        }
                    }
                    else
                    {
                        Debug.LogError("therapyProgram prefab or current column is null. Cannot instantiate card.");
                    }
                }
                catch (System.Exception ex)
                {
                    Debug.LogError($"Error instantiating TherapyProgram or setting card data at webResult index {i} for data \"{singleProgramData}\". Exception: {ex.ToString()}");
                    // The same cleanup as for malformed data: a column that was freshly opened but
                    // got no card, for example because the TherapyProgram constructor threw, is
                    // removed.
                    if (_column.Count > 0 && _columnCounter >= 0 && _columnCounter < _column.Count && _column[_columnCounter].transform.childCount == 0)
                    {
                        if (placedCards % 2 == 0)
                        {
                            Destroy(_column[_columnCounter]);
                            _column.RemoveAt(_columnCounter);
                            _columnCounter--;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the layout from currentTPs, keeping the entries whose second field contains the
        /// search text, compared ordinally and without regard to case. An empty search text matches
        /// every entry that has at least two fields, because IndexOf returns 0 for an empty string.
        /// </summary>
        public void CallSearch()
        {
            // The no-programs text is shown again only when the cache itself is empty, not when no
            // entry matches.
            _noTherapyProgrammsText.SetActive(false);
            if (verticalTpLayout == null || currentTPs == null)
            {
                Debug.LogError("CallSearch: verticalTpLayout or currentTPs is null. Cannot perform search.");
                return;
            }

            foreach (Transform child in verticalTpLayout.transform)
            {
                Destroy(child.gameObject);
            }
            _column = new List<GameObject>();
            _columnCounter = -1;

            int numberOfMatchingCards = 0;

            if(currentTPs.Length==0)
            {
                _noTherapyProgrammsText.SetActive(true);
            }
            for (int i = 0; i < currentTPs.Length; i++)
            {
                string singleProgramData = currentTPs[i];
                if (string.IsNullOrWhiteSpace(singleProgramData))
                {
                    continue;
                }

                string[] data = singleProgramData.Split('|');
                // Entries with fewer than two fields fail this test before the column logic, so
                // they never open a column.
                if (data.Length > 1 && data[1].IndexOf(searchField.text, System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // Pairs cards by numberOfMatchingCards, which advances only after SetData
                    // succeeds; a card instantiated without TherapyProgramButton does not count,
                    // so the next match opens a new column.
                    if (numberOfMatchingCards % 2 == 0)
                    {
                        _columnCounter++;
                        if (therapyProgramColumn != null)
                        {
                            GameObject newColumn = Instantiate(therapyProgramColumn, verticalTpLayout.transform);
                            _column.Add(newColumn);
                        }
                        else
                        {
                            Debug.LogError("therapyProgramColumn is not assigned in CallSearch.");
                            return;
                        }
                    }

                    int expectedFields = 10;
                    if (data.Length < expectedFields)
                    {
                        Debug.LogError($"TherapyProgramList.CallSearch: Malformed program data at currentTPs index {i}. Expected {expectedFields} fields, got {data.Length}. Data: \"{currentTPs[i]}\"");
                        // Removes a column opened for this malformed entry while it is still
                        // empty, as ResultHandlerListTherapyPrograms does.
                        if (_column.Count > 0 && _column[_columnCounter].transform.childCount == 0 && (numberOfMatchingCards % 2 == 0) && _columnCounter >= 0 && _columnCounter < _column.Count)
                        {
                            Destroy(_column[_columnCounter]);
                            _column.RemoveAt(_columnCounter);
                            _columnCounter--;
                        }
                        continue;
                    }

                    if (_columnCounter < 0 || _columnCounter >= _column.Count)
                    {
                        Debug.LogError($"TherapyProgramList.CallSearch: _columnCounter ({_columnCounter}) is out of bounds for _column list (Count: {_column.Count}). Skipping item for \"{currentTPs[i]}\".");
                        continue;
                    }

                    try
                    {
                        TherapyProgram tp = new TherapyProgram(
                            data[0], data[1], data[2], data[3], data[4], data[5], data[6], data[7], data[8], data[9]
                        );

                        if (therapyProgram != null && _column[_columnCounter] != null)
                        {
                            GameObject instantiatedCard = Instantiate(therapyProgram, _column[_columnCounter].transform);
                            TherapyProgramButton tpButtonComponent = instantiatedCard.GetComponent<TherapyProgramButton>();
                            if (tpButtonComponent != null)
                            {
                                tpButtonComponent.SetData(tp);
                                numberOfMatchingCards++;
                            }
                            else
                            {
                                Debug.LogError($"therapyProgram prefab does not have TherapyProgramButton in CallSearch for \"{currentTPs[i]}\".");
                            }
                        }
                        else
                        {
                            Debug.LogError("therapyProgram prefab or current column is null in CallSearch.");
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Debug.LogError($"Error processing program data in CallSearch at index {i}: \"{currentTPs[i]}\". Exception: {ex.ToString()}");
                        if (_column.Count > 0 && _columnCounter >= 0 && _columnCounter < _column.Count && _column[_columnCounter].transform.childCount == 0 && ((numberOfMatchingCards - 1) % 2 == 0) && numberOfMatchingCards > 0)
                        {
                            Destroy(_column[_columnCounter]);
                            _column.RemoveAt(_columnCounter);
                            _columnCounter--;
                        }
                    }
                }
            }
        }
    }
}
