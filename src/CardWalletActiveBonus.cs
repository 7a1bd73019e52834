/*
 * Shows one active shop bonus: fetches its picture from the web into a texture and sets an amount
 * label, loading the picture again each time the object is enabled.
 */
using Helper;
using UnityEngine;

public class CardWalletActiveBonus : MonoBehaviour
{
    #region Inspector Variables

    [SerializeField] private UITexture _myTexture;
    [SerializeField] private UILabel _myAmountLabel;

    #endregion

    public void Initialize(APIJSON.SHOP.CurrentBonus bonus, int amount)
    {
        _webTextureHelper = WebTextureHelper.Instantiate(bonus.picturePath, _myTexture, null);
        
        // An inactive object skips loading here and gets its picture from OnEnable once it is
        // enabled.
        if (gameObject.activeInHierarchy)
        {
            _webTextureHelper.Load(1f, true, null);
        }
        // For example, an amount of 3 shows "x3".
        _myAmountLabel.text = $"x{amount}";
    }
    
    private void OnEnable()
    {
        // Null until Initialize runs, so an enable before then loads nothing.
        _webTextureHelper?.Load(1f, true, null);
    }

    #region Private Variables

    private WebTextureHelper _webTextureHelper;

    #endregion
}
