/*
 * Fills one alliance news row from a News record. Init points the row's drag handler at the given
 * scroll view and stores the record. It then writes the title, content and formatted date to the
 * labels and picks an icon texture by the news type. Awake must run first, because it caches the
 * TextureHD component on the icon object that the coroutine later reloads.
 */
using APIJSON.ALLIANCE;
using System.Collections;
using UnityEngine;

public class AlliancesNewsItemDisplay : MonoBehaviour
{
    private const string GreenPictoName = "Picto_Alliances_Green";
    private const string RedPictoName   = "Picto_Alliances_Red";
    private const string OrangePictoName = "Picto_Alliances_Orange";

    private const string MemberType = "members";
    private const string NoticeType = "notice";
    private const string WarningType = "warning";
    private const string ImportantType = "important";

    [SerializeField]
    private UIDragScrollView _dragScrollView = null;

    [SerializeField]
    private UITexture _leftIconTexture = null;
    [SerializeField]
    private UILabel _titleLabel = null;
    [SerializeField]
    private UILabel _descriptionLabel = null;
    [SerializeField]
    private UILabel _dateLabel = null;

    [Header("IconTextures SD")]
    [SerializeField]
    private Texture2D _importantTexture = null;
    [SerializeField]
    private Texture2D _warningTexture = null;
    [SerializeField]
    private Texture2D _noticeTexture = null;
    [SerializeField]
    private Texture2D _membersTexture = null;

    private News _news = null;

    private TextureHD _leftIconTextureHD = null;

    // ##### MONOBEHAVIOUR METHODS ##### //

    private void Awake()
    {
        _leftIconTextureHD = _leftIconTexture.gameObject.GetComponent<TextureHD>();
    }

    // ##### PUBLIC METHODS ##### //
    public void Init(News news, UIScrollView scrollView)
    {
        // Dragging on this row then scrolls the list that holds it.
        _dragScrollView.scrollView = scrollView;

        _news = news;

        UpdateNewsInfo();
        UpdateNewsIcon();
    }

    private void UpdateNewsInfo()
    {
        _titleLabel.text = _news.title;
        // Each "<br />" becomes a newline, so "A<br />B" shows as two lines.
        _descriptionLabel.text = _news.content.Replace("<br />", "\n");
        _dateLabel.text = AMTools.GetStringFormatedFromDate(AMTools.GetDateTime(_news.publishedAt.date));
    }

    private void UpdateNewsIcon()
    {
        _leftIconTexture.mainTexture = GetTexture(_news.type);
        // The SD texture is set first, and the TextureHD reload follows a frame later; if Awake
        // found no TextureHD, the reload throws.
        StartCoroutine(ReLoadTexture());
    }

    private Texture2D GetTexture(string newsType)
    {
        // Any type other than important, warning or members falls to the notice texture, including
        // "notice", null or an unknown string.
        switch (newsType)
        {
            case ImportantType:
                return _importantTexture;
            case WarningType:
                return _warningTexture;
            case MemberType:
                return _membersTexture;
            default:
                return _noticeTexture;
        }
    }

    // ##### IENUMERATORS ##### //
    
    // Wait one frame and reload the TextureHD
    private IEnumerator ReLoadTexture()
    {
        yield return null;
        _leftIconTextureHD.Reload();
    }
}
