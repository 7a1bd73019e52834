using UnityEngine;


/// <summary>
/// This class contains two sprites which represent gauge and can be filled either from left to right or from top to bottom (changing the UiBasicSprite fillDirection of the sprites)
/// You can choose the fill amounts separately and can either give the values as a percentage or the value you want to reach
/// </summary>
public class UIDoubleGauge : MonoBehaviour
{
	[SerializeField] public UISpritePlus GaugeSpriteLeft;
	[SerializeField] public UISpritePlus GaugeSpriteRight;

	private float _savedFillRight = -1;
	private float _savedFillLeft = -1;
	private string savedStr = "";
	public UILabel GaugeLabel;

	[HideInInspector] public bool ShowLabel;

	private bool _canWork;

	private float _fillAmountRight;
	private float _fillAmountLeft;


	private void OnEnable()
	{
		if (GaugeSpriteLeft == null || GaugeSpriteRight == null)
		{
			return;
		}
		_canWork = true;
		InitSide(true);
		InitSide(false);
		savedStr = "";
	}

	private void InitSide(bool isRight)
	{
		if (Mathf.Abs(GetSavedFillAmount(isRight) - -1) > 0.001f)
		{
			SetGaugeFill(GetSavedFillAmount(isRight), isRight, savedStr, false);
			SavedFill(-1, isRight);
		}
	}

	public void SetGaugeFill(float fill, bool isRight, string str = null, bool alreadyAPercentage = false)
	{
		SetGaugeFill(fill, isRight, alreadyAPercentage);
		
		//You can pass the string to null if you don't want to modify the value of the string
		SetString(str);
	}

	private void SetGaugeFill(float fill, bool isRight, bool alreadyAPercentage = false)
	{
		if (!_canWork)
		{
			SavedFill(alreadyAPercentage ? fill * 100 : fill, isRight);
			return;
		}

		fill = Mathf.Clamp(fill, 0, alreadyAPercentage ? 1 : 100);
		SetFillAmount(fill, isRight);
		GetGaugeSprite(isRight).fillAmount = fill / (alreadyAPercentage ? 1 : 100);
	}

	public void SetString(string str)
	{
		if (!_canWork)
		{
			savedStr = str;
			return;
		}

		if (str != null && GaugeLabel != null)
		{
			GaugeLabel.text = str;
		}
	}

	public void SetColor(Color color, bool isRight)
	{
		GetGaugeSprite(isRight).color = color;
	}

	public Color GetColor(bool isRight)
	{
		return GetGaugeSprite(isRight).color;
	}

	public UISpritePlus GetGaugeSprite(bool isRight)
	{
		return isRight ? GaugeSpriteRight : GaugeSpriteLeft;
	}

	public void SetFillAmount(float value, bool isRight)
	{
		if (isRight) _fillAmountRight = value;
		else _fillAmountLeft = value;
	}

	public float GetFillAmount(bool isRight)
	{
		return isRight ? _fillAmountRight : _fillAmountLeft;
	}

	private void SavedFill(float value, bool isRight)
	{
		if (isRight) _savedFillRight = value;
		else _savedFillLeft = value;
	}

	public float GetSavedFillAmount(bool isRight)
	{
		return isRight ? _savedFillRight : _savedFillLeft;
	}
}
