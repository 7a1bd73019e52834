/*
 * Keeps four linked configuration controls in line with an aircraft's seat and weight limits:
 * three seat groups (indices 0 to 2, counted in steps of several seats) and one cargo amount
 * (index 3, counted in weight units). Init must be called first to share the arrays. The
 * StartTirettes coroutine then sets starting values and registers change handlers on every slider
 * and input. Each change goes through SliderValueChange, which converts the slider or typed value
 * into units, checks the seat and weight totals, and clamps to MaxSiegeValue (or the tutorial cap)
 * when they are exceeded. RefreshTirettes then redraws the progress bars from the shared _sieges
 * array.
 */
using UnityEngine;
using System.Collections;

///Classe gérant le principe actuel pour lequel le nombre de sièges doit toujours être un multiple du pas
public class AircraftConfigTools : MonoBehaviour {
    /// <summary>
    /// Assigned in Start, so it is only usable after this component's Start has run.
    /// </summary>
    public static AircraftConfigTools Instance;

    private GameObject[] _sliders;
    private int _nbrSieges;
    private float _poidMax;
    private GameObject[] _tirettes;
    /// <summary>
    /// Weight of one unit of each group; multiplied by the unit count, never by seats.
    /// </summary>
    private float[] _weigths;
    /// <summary>
    /// Current unit count per group: steps of seats for indices 0 to 2, weight units for index 3
    /// (cargo).
    /// </summary>
    private int[] _sieges;
    /// <summary>
    /// Seats per unit for each group; a seat total is units times step.
    /// </summary>
    private float[] _steps;
    private UIInput[] _inputs;

    void Start() {
        Instance = this;
    }

    /// <summary>
    /// Stores the caller's array references rather than copies, so later writes to _sieges are seen
    /// by whoever passed the array in.
    /// </summary>
    public void Init(GameObject[] _sliders,int _nbrSieges,float _poidMax,float[] _weigths,int[] _sieges,float[] _steps, GameObject[] _tirettes, UIInput[] inputs)
    {
        this._sliders = _sliders;
        this._nbrSieges = _nbrSieges;
        this._poidMax = _poidMax;
        this._weigths = _weigths;
        this._sieges = _sieges;
        this._steps = _steps;
        this._tirettes = _tirettes;
        _inputs = inputs;
    }

    public void SliderValueChange(MonoBehaviour sender, int index, System.Action callback, bool isSlider) {
        Debug.Log("ON VALUE CHANGE");
        
        // Every branch below indexes the four arrays with the same index, so the index must be 0
        // to 3.
        UISlider currentSlider = _sliders[index].GetComponent<UISlider>();
        float sliderValue = 0;

        //Id est on slide, on manipule un slider
        if (isSlider)
        {
            Debug.Log("Slider value changed");
            sliderValue = currentSlider.value;
        }
        //Id est on encode, on manipule un input
        else
        {
            Debug.Log("Input value changed");

            float encodedValue = 0;

            //L'utilisateur a bien encodé un nombre et non du texte
            if (float.TryParse(_inputs[index].value, out encodedValue)) {

                // Si c'est pour les sièges, on converti un nombre de place
                if (index != 3)
                {
                    // Converts a typed unit count into a slider fraction of the maximum units;
                    // with 180 seats and a step of 2 there are 90 units, so typing 45 gives 0.5.
                    sliderValue = encodedValue / (_nbrSieges / _steps[index]);
                }
                // Sinon pour du cargo, un poids autorisé
                else
                {
                    // Cargo is typed as a weight, so 5000 against a maximum of 20000 gives 0.25.
                    sliderValue = encodedValue / _poidMax;
                }

                Debug.Log(sliderValue);

                // clamping au-delà de 1 et en-deça de 0.
                sliderValue = Mathf.Clamp01(sliderValue);

                currentSlider.Set(sliderValue, false);
            }
        }

        int value;
        float testCount = 0, testWeight = 0f;
        if (index != 3)
        {
            // Turns the fraction back into whole units, rounding down: 0.5 of 90 units gives 45,
            // that is 90 seats.
            value = Mathf.FloorToInt(sliderValue * (_nbrSieges / _steps[index])); 
        }
        else
        {
            // For cargo, 0.25 of 20000 gives 5000 weight units.
            value = Mathf.FloorToInt(sliderValue * _poidMax);  
        }

        //Test nb siege max et poids max
        for (int i = 0; i < 4; i++) {
            if (i == index) {
                testCount += value * _steps[i];
                testWeight += value * _weigths[i];
            }
            else {
                testCount += _sieges[i] * _steps[i];
                testWeight += _sieges[i] * _weigths[i];
            }
        }
        //Force lock at max siege value in tuto
        if (API_AM_Info._isInTuto && MaxSiegeValueTuto(index) < value)
        {
            // In the tutorial the value is capped at MaxSiegeValueTuto before the totals check;
            // the caller gets a notification when the cap equals half the line demand.
            value = MaxSiegeValueTuto(index);
            if (value == TutoElement13.lineTuto.demand[index] / 2){
                TutoElement17.NotifyMaxSiege();
            }
            if (isSlider)
            {
                _sliders[index].transform.Find("Value").GetComponentInChildren<UILabel>().text = value.ToString();

            }
            _sieges[index] = value;
            // Moves the slider back to the fraction that matches the capped units.
            currentSlider.Set(value / (_nbrSieges / _steps[index]), false);
        }

        //Si les sièges et les poids sont bons
        if (testCount <= _nbrSieges && testWeight <= _poidMax) {
            if (isSlider)
            {
                _sliders[index].transform.Find("Value").GetComponentInChildren<UILabel>().text = value.ToString();
                // When the slider moved, the label and the input mirror the new count; when the
                // input changed, the input text is left as typed.
                _inputs[index].Set(value.ToString(), false);
            }
            _sieges[index] = value;
            if (value < 0) {
                _inputs[index].Set("0", false);
            }
        }
        //Si la configuration est trop lourde
        else {

            // Over the limits: the group is set to the largest count that still fits, using the
            // tutorial cap when in the tutorial.
            if (API_AM_Info._isInTuto)
            {
                _sieges[index] = MaxSiegeValueTuto(index);
            }
            else
            {
                _sieges[index] = MaxSiegeValue(index);
            }
            if (index != 3)
            {
                // Seat groups map back to a slider fraction as seats over total seats; cargo maps
                // back as weight over the maximum weight.
                currentSlider.value = (_sieges[index] * _steps[index]) / _nbrSieges;
            }
            else
            {
                currentSlider.value = (_sieges[index]) / _poidMax;
            }
            if (isSlider)
            {
                _sliders[index].transform.Find("Value").GetComponentInChildren<UILabel>().text = _sieges[index].ToString();
            }
            Debug.Log("Too high configuration");
            if (API_AM_Info._isInTuto)
            {
                _inputs[index].Set(MaxSiegeValueTuto(index).ToString(), false);
            }
            else
            {
                // The input always shows the clamped maximum, even when the user typed in it.
                _inputs[index].Set(MaxSiegeValue(index).ToString(), false);
            }

        }
        // Runs after the stored count is final, so the caller's redraw sees the updated _sieges.
        callback();
    }

    public int MaxSiegeValueTuto(int index){
        // Half of the tutorial line demand for this group, never above the normal limit; with a
        // demand of 60 and a normal limit of 40 this returns 30.
        return Mathf.Min(TutoElement13.lineTuto.demand[index] / 2, MaxSiegeValue(index));
    }

    /// <summary>
    /// Returns the most units the group at index can hold, given the counts already stored for the
    /// other three groups.
    /// </summary>
    public int MaxSiegeValue(int index) {
        float array = 0f, w = 0f;
        //Base toutes les données du slider modifié
        for (int i = 0; i < 4; i++) {
            if (i != index) {
                // Seats and weight used by every other group, cargo included.
                array += _sieges[i] * _steps[i];
                w += _sieges[i] * _weigths[i];
            }
        }

        //Calcul du max value pour les places cargo pour éviter d'aller SUPER loin
        int maxPoidRestant = Mathf.FloorToInt(_poidMax - w);

        int nb = 0;
        if (index != 3)
        {
            // Remaining seats divided by this group's step, rounded down: with 180 seats, 100
            // taken and a step of 2 this gives 40 units.
            nb = Mathf.FloorToInt((_nbrSieges - Mathf.CeilToInt(array)) / _steps[index]); //place restantes en pas des widgets
            // When that many units would go over the weight limit, the count drops to what the
            // remaining weight allows.
            if (nb * _weigths[index] + w > _poidMax) { //Implique le poids
                int i = 0;
                // Counts upward while one more unit stays strictly under the limit: with a weight
                // of 100 per unit, 17000 already used and a limit of 20000, the loop stops at 29,
                // because 30 units would reach exactly 20000.
                for (; (i + 1) * _weigths[index] + w < _poidMax && i < nb; i++) { }
                return i;
            }
            return nb;
        }
        // Cargo units are weight units, so the cargo limit is simply the remaining weight, rounded
        // down.
        return maxPoidRestant;
    }

    public IEnumerator StartTirettes(float[] _currentInfos = null, bool disableHDCode = false) {
        // Waits a frame between steps so the UI widgets have updated before the next value is set.
        yield return new WaitForEndOfFrame();
        
        Debug.Log("NB SIEGES:" + _nbrSieges);

        //There are instance in training where there are no seats available
        if (_nbrSieges > 0)
        {
            //Init C,D,E,F
            int tmp = 1;
            // Groups 1 and 2 are set first, either to about a third of their units or to the recap
            // values, so that group 0 can then take what is left.
            while (tmp < 3) {
                yield return new WaitForEndOfFrame();
                if (_currentInfos == null)
                { //Start Init
                    _sliders[tmp].GetComponent<UISlider>().value = 0.33f;
                }
                else { //Start Recap
                    _sliders[tmp].GetComponent<UISlider>().value = (_currentInfos[tmp] * _steps[tmp]) / (float)_nbrSieges;
                }

                _sliders[tmp].GetComponent<UISlider>().ForceUpdate();
                int conv = 0;
                if(_currentInfos == null)
                {
                    // With 180 seats and a step of 2, 0.33 of 90 units is 29.7, rounded down to
                    // 29.
                    conv = Mathf.FloorToInt(0.33f * (_nbrSieges / _steps[tmp]));
                }
                else
                {
                    conv = (int) _currentInfos[tmp];
                }
                _inputs[tmp].value = conv.ToString();
                _sieges[tmp] = conv;
                tmp++;
            }

            //Init B
            yield return new WaitForEndOfFrame();
            if (_currentInfos != null)
            {
                _sieges[0] = (int)_currentInfos[0];
                _sliders[0].GetComponent<UISlider>().value = (float)_currentInfos[0] * _steps[0] / (float)_nbrSieges;
            }
            else
            {
                // Group 0 receives the maximum that fits beside groups 1 and 2 as already stored.
                _sieges[0] = MaxSiegeValue(0);
                _sliders[0].GetComponent<UISlider>().value = (float)_sieges[0] * _steps[0] / (float)_nbrSieges;
            }

            _sliders[0].GetComponent<UISlider>().ForceUpdate();

            if (_currentInfos != null)
            {
                _inputs[0].value = _currentInfos[0].ToString();
            }
            else
            {
                _inputs[0].value = _sieges[0].ToString();
            }
        }

        //Init A
        yield return new WaitForEndOfFrame();
        // Cargo is filled to the remaining weight only when the aircraft has cargo; otherwise it
        // is forced to zero so it adds nothing to the totals.
        if (API_AM_Info.HasCargo)
        {
            if (_currentInfos == null)
            {
                _sieges[3] = MaxSiegeValue(3);
            }
            else {
                _sieges[3] = (int)_currentInfos[3];
            }
            _sliders[3].GetComponent<UISlider>().value = (float)_sieges[3] / (float)_poidMax;
            _sliders[3].GetComponent<UISlider>().ForceUpdate();
            _inputs[3].value = _sieges[3].ToString();
        }
        else
        {
            _sieges[3] = 0;
        }

        //Setting sprite length for BD aircraft
        if (AMTools.isHD && !disableHDCode)
        {
            UIWidget currentVisual = _tirettes[0].transform.Find("Container").GetComponent<UIWidget>();
            // In HD the first bar's container is doubled in size and anchored at its parent's
            // horizontal middle; bars 1 and 2 get set widths after a short value reset.
            currentVisual.width = currentVisual.width * 2;
            currentVisual.height = currentVisual.height * 2;
            _tirettes[0].transform.Find("Container").GetComponent<UISprite>().leftAnchor.relative = 0.5f;
            _tirettes[0].transform.Find("Container").GetComponent<UISprite>().leftAnchor.absolute = 0;

            yield return new WaitForEndOfFrame();

            _tirettes[0].GetComponent<UIProgressBar>().ForceUpdate();

            _tirettes[1].GetComponent<UIProgressBar>().value = 0.01f;
            _tirettes[1].GetComponent<UIProgressBar>().ForceUpdate();
            _tirettes[2].GetComponent<UIProgressBar>().value = 0.01f;
            _tirettes[2].GetComponent<UIProgressBar>().ForceUpdate();

            yield return new WaitForEndOfFrame();

            currentVisual = _tirettes[1].transform.Find("Container").GetComponent<UIWidget>();
            currentVisual.width = 1046;
            currentVisual.height = currentVisual.height * 2;

            yield return new WaitForEndOfFrame();

            currentVisual = _tirettes[2].transform.Find("Container").GetComponent<UIWidget>();
            currentVisual.width = 784;
            currentVisual.height = currentVisual.height * 2;
        }

        //Callbacks des manettes
        EventDelegate.Add(_sliders[0].GetComponent<UISlider>().onChange, () =>
        {
            ChangeCallback(0, true);
        });
        EventDelegate.Add(_sliders[1].GetComponent<UISlider>().onChange, () =>
        {
            ChangeCallback(1, true);
        });
        EventDelegate.Add(_sliders[2].GetComponent<UISlider>().onChange, () =>
        {
            ChangeCallback(2, true);
        });
        EventDelegate.Add(_sliders[3].GetComponent<UISlider>().onChange, () =>
        {
            ChangeCallback(3, true);
        });

        EventDelegate.Add(_inputs[0].onChange, () =>
        {
            ChangeCallback(0, false);
        });
        EventDelegate.Add(_inputs[1].onChange, () =>
        {
            ChangeCallback(1, false);
        });
        EventDelegate.Add(_inputs[2].onChange, () =>
        {
            ChangeCallback(2, false);
        });
        EventDelegate.Add(_inputs[3].onChange, () =>
        {
            ChangeCallback(3, false);
        });

        // Draws the bars once for the starting values.
        StartCoroutine(RefreshTirettes());
    }

    void ChangeCallback(int index, bool slider)
    {
        // Validates the change first, then redraws the bars from the resulting counts.
        SliderValueChange(this, index, () =>
        {
            StartCoroutine(RefreshTirettes());
        }, slider);
    }

    IEnumerator RefreshTirettes() {
        yield return new WaitForEndOfFrame();
        //Slider cartelisation config
        float count = 0, w = 0, te = 0;

        //There are instance in training where there are no seats available
        if (_nbrSieges > 0)
        {
            //C,D,E,F
            int tmp = 0;
            while (tmp < 3) {
                yield return new WaitForEndOfFrame();
                w += _sieges[tmp] * _weigths[tmp];
                // te holds the seats already taken by earlier bars; the guard avoids dividing by
                // zero when those bars fill every seat.
                if (_nbrSieges - te == 0f)
                {
                    count = 0;
                }
                else
                {
                    // Each bar shows its group as a share of the seats still left after the
                    // earlier groups: with 180 seats and 40 units of step 2 in bar 0, that bar
                    // shows 80/180, about 0.44; if bar 1 then has 30 units of step 1, it shows
                    // 30/100 = 0.3.
                    count = _sieges[tmp] / (_nbrSieges - te) * _steps[tmp];
                }
                _tirettes[tmp].GetComponent<UIProgressBar>().value = count;
                yield return new WaitForEndOfFrame();

                _tirettes[tmp].GetComponent<UIProgressBar>().ForceUpdate();
                // Bars 1 and 2 hide their label below 0.15, while bar 0's label always stays
                // shown.
                if (tmp > 0 && count < 0.15f)
                {
                    _tirettes[tmp].transform.Find("Sprite/Label").gameObject.SetActive(false);
                }
                else
                {
                    _tirettes[tmp].transform.Find("Sprite/Label").gameObject.SetActive(true);
                }
                te += _sieges[tmp] * _steps[tmp];
                tmp++;
            }
        }

        //Poids max, barre cargo
        yield return new WaitForEndOfFrame();

        // Cargo units count as one weight each, so the weight bar shows seat weight plus cargo
        // against the maximum.
        w += _sieges[3];
        _tirettes[3].GetComponent<UIProgressBar>().value = w / _poidMax;
        yield return new WaitForEndOfFrame();
        _tirettes[3].GetComponent<UIProgressBar>().ForceUpdate();

        //Anchor sprite to match data
        if (PlaneAcquisitionTypeStaticHandler.planeAcquisitionType == PlaneAcquisitionTypeStaticHandler.PlaneAcquisitionType.Rental)
        {
            // Only rental aircraft show the seat counts; EnableSeatText turns on the labels for
            // groups with a nonzero count.
            EnableSeatText();

            //A
            _tirettes[0].transform.Find("ValueSeat").GetComponent<UILabel>().text = _sieges[0].ToString();
            Vector3 posTire = _tirettes[0].transform.Find("Sprite").transform.localPosition;
            // Places the first label halfway between its sprite and a fixed left edge, which is
            // doubled in HD.
            posTire.x = (_tirettes[0].transform.Find("Sprite").localPosition.x + (AMTools.isHD ? -526 : -263)) / 2f;
            _tirettes[0].transform.Find("ValueSeat").localPosition = posTire;

            //B
            _tirettes[1].transform.Find("ValueSeat").GetComponent<UILabel>().text = _sieges[1].ToString();
            posTire = _tirettes[1].transform.Find("Sprite").transform.localPosition;
            // Each later label sits halfway between its own sprite and the previous bar's sprite.
            posTire.x = (_tirettes[1].transform.Find("Sprite").localPosition.x + _tirettes[0].transform.Find("Sprite").localPosition.x) / 2f;
            _tirettes[1].transform.Find("ValueSeat").transform.localPosition = posTire;

            //C
            _tirettes[2].transform.Find("ValueSeat").GetComponent<UILabel>().text = _sieges[2].ToString();
            posTire = _tirettes[2].transform.Find("Sprite").transform.localPosition;
            posTire.x = (_tirettes[2].transform.Find("Sprite").localPosition.x + _tirettes[1].transform.Find("Sprite").localPosition.x) / 2f;
            _tirettes[2].transform.Find("ValueSeat").transform.localPosition = posTire;
        }
    }

    /// <summary>
    /// Only ever turns labels on; a group whose count falls back to zero keeps any label already
    /// shown until DisableSeatText hides all three.
    /// </summary>
    public void EnableSeatText()
    {
        //A
        if (_sieges[0] != 0)
        {
            _tirettes[0].transform.Find("ValueSeat").gameObject.SetActive(true);
        }

        //B
        if (_sieges[1] != 0)
        {
            _tirettes[1].transform.Find("ValueSeat").gameObject.SetActive(true);
        }

        //C
        if (_sieges[2] != 0)
        {
            _tirettes[2].transform.Find("ValueSeat").gameObject.SetActive(true);
        }
    }

    public void DisableSeatText()
    {
        _tirettes[0].transform.Find("ValueSeat").gameObject.SetActive(false);
        _tirettes[1].transform.Find("ValueSeat").gameObject.SetActive(false);
        _tirettes[2].transform.Find("ValueSeat").gameObject.SetActive(false);
    }
}
