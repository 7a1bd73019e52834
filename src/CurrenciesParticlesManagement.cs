// The flight of currency icons toward the counters after a reward, written from its callers: Init prepares a burst
// (currency, start point, count, target), Emit runs it for its duration, Clear/DestroyParticleSystem stop it.
// Nothing is drawn here; the burst's state and timing are kept.
using System.Collections;
using UnityEngine;

public class CurrenciesParticlesManagement : MonoBehaviour
{
	public enum CurrencyType
	{
		None,
		Dollars,
		RDollars,
		AMCoins,
		TravelCards,
		Tickets
	}

	// Seconds a burst lasts: the icons leave one after the other, then fly.
	private const float BaseDuration = 1f;
	private const float DelayByParticle = 0.02f;

	private static CurrenciesParticlesManagement _instance;

	private CurrencyType _currency = CurrencyType.None;
	private Vector3 _startPosition;
	private Transform _target;
	private int _count;
	private bool _running;
	private Coroutine _burst;

	public static CurrenciesParticlesManagement Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<CurrenciesParticlesManagement>();
			}
			if (_instance == null)
			{
				_instance = new GameObject("CurrenciesParticlesManagement").AddComponent<CurrenciesParticlesManagement>();
			}
			return _instance;
		}
	}

	public void Init(CurrencyType currency, Vector3 startPosition, int count, Transform target = null)
	{
		_currency = currency;
		_startPosition = startPosition;
		_count = Mathf.Max(0, count);
		_target = target;
	}

	public void Emit()
	{
		if (_currency == CurrencyType.None || _count == 0)
		{
			return;
		}
		StopBurst();
		_burst = StartCoroutine(Burst(BaseDuration + _count * DelayByParticle));
	}

	private IEnumerator Burst(float duration)
	{
		_running = true;
		yield return new WaitForSeconds(duration);
		_running = false;
	}

	public bool IsCurrentParticleSystemRunning()
	{
		return _running;
	}

	private void StopBurst()
	{
		if (_burst != null)
		{
			StopCoroutine(_burst);
			_burst = null;
		}
	}

	public void Clear()
	{
		StopBurst();
		_running = false;
		_count = 0;
	}

	public void DestroyParticleSystem()
	{
		Clear();
		_currency = CurrencyType.None;
		_target = null;
	}
}
