/*
 * Keeps a screen-space drop zone for a trash-bin widget and publishes it through static fields, so
 * other code can hit-test points with isOverBin or read the bin position without holding a
 * reference. Start sets the singleton and a first zone, and Update rebuilds the zone each frame
 * from the widget size times the scale accumulated up the transform hierarchy, so rescaling or
 * moving the widget keeps the zone aligned. SwitchMode swaps the idle trash icon for the expanded
 * selection layout by running several NGUI tweens forward or in reverse.
 */
using System;
using UnityEngine;

public class AgendaBin : MonoBehaviour
{
	/// <summary>
	/// Shared hit area in world coordinates; replaced wholesale on every Update, so readers always
	/// see the latest frame's value.
	/// </summary>
	public static Rect binZone;
	public static Vector3 worldPosition;
	public static AgendaBin instance;
	private UIWidget widget;
	public UISprite poubelleSprite;
	public UILabel singlePoubelleLabel;
	/// <summary>
	/// Last mode applied by SwitchMode; it lets repeated calls with the same value do nothing
	/// instead of restarting tweens.
	/// </summary>
	public static bool selected;
	public TweenAlpha ValidateButton;
	public TweenAlpha DeleteButton;
	public TweenAlpha AutomateButton;
	private float w;
	private float h;
	private Vector3 scale;
	private Vector3 localScale;
	private Transform testSubject;
	/// <summary>
	/// Every static member reads instance, so calling them before this Start has run throws a
	/// NullReferenceException.
	/// </summary>
	private void Start()
	{
		AgendaBin.instance = this;
		this.widget = base.GetComponent<UIWidget>();
		// Widget width and height are in local units, so they are multiplied by the combined scale
		// of all ancestors to get world-size extents.
		this.scale = this.GetCumulatedScale();
		this.w = (float)this.widget.width * this.scale.x;
		this.h = (float)this.widget.height * this.scale.y;
		// Only the first Update keeps this zone; from then on Update rebuilds it with full width
		// and a vertically centred origin.
		if (this.widget.pivot == UIWidget.Pivot.Right)
		{
			AgendaBin.binZone = new Rect(base.transform.position.x - this.w, base.transform.position.y - this.h, this.w / 2f, this.h);
		}
		else if (this.widget.pivot == UIWidget.Pivot.Left)
		{
			AgendaBin.binZone = new Rect(base.transform.position.x + this.w, base.transform.position.y - this.h, this.w / 2f, this.h);
		}
		else
		{
			AgendaBin.binZone = new Rect(base.transform.position.x - this.w / 4f, base.transform.position.y - this.h / 2f, this.w / 2f, this.h);
		}
		AgendaBin.worldPosition = base.transform.position;
		this.poubelleSprite.alpha = 1f;
		AgendaBin.selected = false;
	}
	public static Vector3 GetBinPosition()
	{
		return AgendaBin.instance.transform.position;
	}
	private void Update()
	{
		this.scale = this.GetCumulatedScale();
		this.w = (float)this.widget.width * this.scale.x;
		this.h = (float)this.widget.height * this.scale.y;
		// Pivot decides where the transform sits on the widget: Right puts the zone one width to
		// the left, Left one width to the right, and any other pivot centres it on the position.
		if (this.widget.pivot == UIWidget.Pivot.Right)
		{
			AgendaBin.binZone = new Rect(base.transform.position.x - this.w, base.transform.position.y - this.h / 2f, this.w, this.h);
		}
		else if (this.widget.pivot == UIWidget.Pivot.Left)
		{
			AgendaBin.binZone = new Rect(base.transform.position.x + this.w, base.transform.position.y - this.h / 2f, this.w, this.h);
		}
		else
		{
			AgendaBin.binZone = new Rect(base.transform.position.x - this.w / 2f, base.transform.position.y - this.h / 2f, this.w, this.h);
		}
		AgendaBin.worldPosition = base.transform.position;
	}
	public static void SwitchMode(bool selected)
	{
		// Both branches play the same tweens in opposite directions, so the expanded state is
		// always exactly undone by the collapse.
		if (selected != AgendaBin.selected)
		{
			if (selected)
			{
				AgendaBin.instance.poubelleSprite.GetComponent<TweenAlpha>().PlayReverse();
				AgendaBin.instance.singlePoubelleLabel.GetComponent<TweenAlpha>().PlayForward();
				AgendaBin.instance.GetComponent<TweenWidth>().PlayForward();
				AgendaBin.instance.GetComponent<TweenAlpha>().PlayForward();
				AgendaBin.instance.ValidateButton.PlayForward();
				AgendaBin.instance.DeleteButton.PlayForward();
				AgendaBin.instance.AutomateButton.PlayForward();
			}
			else
			{
				AgendaBin.instance.poubelleSprite.GetComponent<TweenAlpha>().PlayForward();
				AgendaBin.instance.singlePoubelleLabel.GetComponent<TweenAlpha>().PlayReverse();
				AgendaBin.instance.GetComponent<TweenWidth>().PlayReverse();
				AgendaBin.instance.GetComponent<TweenAlpha>().PlayReverse();
				AgendaBin.instance.ValidateButton.PlayReverse();
				AgendaBin.instance.DeleteButton.PlayReverse();
				AgendaBin.instance.AutomateButton.PlayReverse();
			}
			AgendaBin.selected = selected;
		}
	}
	/// <summary>
	/// Walks to the root, multiplying each axis; for example a local scale of 1 under a parent of
	/// 0.5 under a root of 0.002 gives 0.001. The localScale and testSubject fields only serve as
	/// scratch space for this walk.
	/// </summary>
	private Vector3 GetCumulatedScale()
	{
		this.localScale = base.transform.localScale;
		this.testSubject = base.transform;
		while (this.testSubject.parent != null)
		{
			this.testSubject = this.testSubject.parent;
			this.localScale.x *= this.testSubject.localScale.x;
			this.localScale.y *= this.testSubject.localScale.y;
			this.localScale.z *= this.testSubject.localScale.z;
		}
		return this.localScale;
	}
	public static bool isOverBin(float x, float y)
	{
		return AgendaBin.binZone.Contains(new Vector2(x, y));
	}
}
