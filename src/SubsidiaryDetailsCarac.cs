// using APIJSON.UNITS;
using UnityEngine;

public class SubsidiaryDetailsCarac : MonoBehaviour
{
	[SerializeField]
	private string _name;

	[SerializeField]
	private UILabel _label;

	[SerializeField]
	private UILabel _value;

	[SerializeField]
	private GameObject _max;

	public string Name => _name;

	/// <summary>
	/// The value is shown through FormatNumberWithSeparator and the label as given, and the max
	/// marker object is toggled from isMax.
	/// </summary>
	public void Init(int value, string label, bool isMax)
	{
		_value.text = AMTools.FormatNumberWithSeparator(value);
		_label.text = label;
		_max.SetActive(isMax);
	}
}
