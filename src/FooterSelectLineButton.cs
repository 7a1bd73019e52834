/*
 * Footer list for picking a line. LoadLines subscribes to the lines-request and bad-connection
 * events, shows the full-screen loader and requests all lines, optionally for referenceHubID. When
 * the result arrives, the handlers are removed and the loader is hidden. Then either the server
 * error is shown, or the list is filled with a prompt item followed by one item per line. Each
 * selection raises OnLineChanged with the matching line profile, or with null for the prompt.
 */
using System.Linq;
using APIJSON.LINE;
using I2.Loc;
using UnityEngine;

public class FooterSelectLineButton : FooterDynamicList
{
	public delegate void OnLineChangedHandler(LineProfile line);
	public static event OnLineChangedHandler OnLineChanged;

	private const int PromptItemId = 0;

	private LineProfile[] _lines;

	public static int referenceLineID { get; set; }
	public static int referenceHubID { get; set; }

	public delegate void OnLoadLineFinishedHandler();
	public static event OnLoadLineFinishedHandler OnLoadLineFinished;

	private void LineChanged(int index)
	{
		if (OnLineChanged == null)
		{
			return;
		}

		// Id 0 is the prompt entry, so choosing it, or selecting before any lines have arrived,
		// reports no line.
		if (index == PromptItemId || _lines == null)
		{
			OnLineChanged(null);
		}
		else
		{
			var lineProfile = _lines.FirstOrDefault(line => line.id == index);
			OnLineChanged(lineProfile);
        }
    }

    public void LoadLines()
    {
        StartLineRequest();
    }

    private void StartLineRequest()
    {
        AM.API.Lines.OnAllLinesRequestFinished += OnLinesRequestFinished;
        AM.API.User.OnBadConnection += HandleBadConnection;
        LineRequest();
    }

    private void LineRequest()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
		// A value of -1 means no hub is set; Awake resets both reference ids to -1.
		if(referenceHubID == -1) AM.API.Lines.RequestAllLines(); else AM.API.Lines.RequestAllLines(referenceHubID);
    }

	protected override void ElementSelected()
	{
		LineChanged(GetCurrentDataId());
		base.ElementSelected();
	}

	protected override void Awake()
	{
		base.Awake();
		referenceHubID = -1;
		referenceLineID = -1;
	}

	private void OnLinesRequestFinished(APIJSON.LINE.LinesProfileResult linesProfileResult)
	{
		CleanRequest();
		FullScreenLoader.InfiniteLoader.StaticEndLoading();

		if (linesProfileResult.status == 0)
		{
			ErrorPopup.DisplayErrorFromServer(linesProfileResult);
			ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
		}
		else
		{
			_lines = linesProfileResult.lines;

			// Capacity is one more than the line count, to hold the leading prompt item.
			var datas = new System.Collections.Generic.List<Helper.FooterFilterItemData>(linesProfileResult.lines.Length + 1)
			{
				new Helper.FooterFilterItemData("Prefab/Lines_Button/ReferenceLine", PromptItemId),
			};
			datas.AddRange(linesProfileResult.lines.Select(t => new Helper.FooterFilterItemData(t.name, t.id)));

			SetListValues(datas);

			// After filling, a preset referenceLineID selects that line's entry by its key.
			if (referenceLineID != -1)
			{
				list.value = datas.Find((x) => x.id == referenceLineID).translationKey;
			}

			OnLoadLineFinished?.Invoke();
		}
    }

	#region OnDestroy

	protected override void OnDestroy()
	{
		CleanRequest();
		base.OnDestroy();
	}

	public void CleanRequest()
	{
		AM.API.User.OnBadConnection -= HandleBadConnection;
		AM.API.Lines.OnAllLinesRequestFinished -= OnLinesRequestFinished;
	}

	/// <summary>
	/// Hides the loader and shows a connection error whose action reruns StartLineRequest.
	/// </summary>
	private void HandleBadConnection()
	{
		FullScreenLoader.InfiniteLoader.StaticEndLoading();
		ErrorPopup.DisplayConnectionError(StartLineRequest);
	}

	#endregion
}
