/*
 * Shows one reaction option of a gazette article, with its title, description, effect list and a
 * check mark when selected. A click on an unselected option starts the loader, sends the choice id
 * to the API and tells the parent detail view which id was chosen.
 */
using static AM; // AM is the API root class
using APIJSON.GAZETTE;
using DG.Tweening;
using UnityEngine;

public class GazetteChoice : MonoBehaviour
{
	[SerializeField]
	private UIWidget _alpha = default;
	[SerializeField]
	private GameObject _check = default;
	[SerializeField]
	private UILabel _title = default;
	[SerializeField]
	private UILabel _description = default;
	[SerializeField]
	private UILabel _effects = default;

	[SerializeField]
	private BoxCollider _buttonCollider = default;

	private Reaction _reaction;

	private int _id;
	public int Id => _id;

	private bool _isSelected;

	GazetteDetail _parent;

	public void Init(Reaction reaction, int selectedId, bool isActive, GazetteDetail parent)
	{
		_reaction = reaction;
		_id = reaction.id;
		_parent = parent;

		_title.text = reaction.title;
		// Select runs before SetActive so that a selected choice keeps full opacity even when the
		// choices are inactive.
		Select(_id == selectedId);
		SetActive(isActive);
		_description.text = reaction.description;

		for (int i = 0; i < reaction.effects.Length; i++)
		{
			// Each non-empty effect becomes a new dash line, with HTML-style tags converted to the
			// label's bracket markup and the director placeholder replaced by the player's
			// username.
			if (!AMTools.IsNullEmpty(reaction.effects[i].description))
				_effects.text += "\n- " + reaction.effects[i].description.Replace("<br>", "\n").Replace("•", "-").Replace("<b>", "[b]").Replace("</b>", "[/b]").Replace("<u>", "[u]").Replace("</u>", "[/u]").Replace("<i>", "[i]").Replace("</i>", "[/i]").Replace("<a href=\"", "[url=").Replace("\"target=\"_blank\">", "][009fff][u]").Replace("</a>", "[/u][-][/url]").Replace("%director%", AirlineInfo.Username);
		}
	}

	private void SetActive(bool isActive)
	{
		_buttonCollider.enabled = isActive;
		_alpha.alpha = isActive || _isSelected ? 1 : 0.5f;
	}

	public void OnClick()
	{
		if (!_isSelected)
		{
			RequestSelection();
		}
	}

	private void RequestSelection()
	{
		FullScreenLoader.InfiniteLoader.StaticBeginLoading();
		AM.API_INSTANCE.Gazette.GiveGazetteReactionChoice(_id);
		_parent.SelectChoice(_id);
	}

	public void Select(bool select)
	{
		_isSelected = select;
		_check.SetActive(select);
	}

}
