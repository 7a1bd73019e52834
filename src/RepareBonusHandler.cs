/*
 * Places a one-time pickup for a round. With a piston count below 1 it is hidden; otherwise it
 * moves to a random local x between the inspector bounds and is shown. The first trigger by the
 * nut raises the taken event and hides it.
 */
using UnityEngine;
using UnityEngine.Events;

public class RepareBonusHandler : MonoBehaviour
{
    [SerializeField]
    private float _minXPosition;
    [SerializeField]
    private float _maxXPosition;
    [SerializeField]
    private GameObject _ecrou;

    private bool _alreadyTouched;
    public UnityEvent RepareBonusTakenEvent;

    public void Init(int piston)
    {
        if(piston < 1)
            gameObject.SetActive(false);
        else
        {
            float x = Random.Range(_minXPosition, _maxXPosition);
            Vector3 tmp = transform.localPosition;
            tmp.x = x;
            transform.localPosition = tmp;
            gameObject.SetActive(true);
        }

        _alreadyTouched = false;
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject == _ecrou && !_alreadyTouched)
        {
            RepareBonusTakenEvent.Invoke();
            gameObject.SetActive(false);          
            _alreadyTouched = true;
        }
    }
}
