/*
 * Shows the player's secretary portrait on this object's UITexture when airline info for the
 * player's own airline arrives. During the tutorial the picture name is the tutorial's temporary
 * choice, or a fixed avatar if that is empty. Otherwise it comes from the airline profile. On HD
 * devices it waits for asset bundles, then loads from the texturehd bundle, falling back to the SD
 * copy in Resources if that yields nothing. Non-HD devices load the SD copy directly.
 */
using System.Collections;
using UnityEngine;
using AssetBundles;

public class SecretaryPicture : MonoBehaviour
{
    public string SDSubFolderPath;
    public string SDFolderPath = "AvatarsSD";

    private const string TUTORIAL_AVATAR = "avatar8";

    private void Awake()
    {
        // Subscribing in Awake lets any info request finishing after this object loads set the
        // picture.
        AM.API.Airline.OnAirlineInfoRequestFinished += AirlineOnOnAirlineInfoRequestFinished;
    }

    private void AirlineOnOnAirlineInfoRequestFinished(APIJSON.AIRLINE.Airline airline)
    {
        if (airline.profile.id != API_AM_Info._id_player) return;   // another airline's profile

        string secretaryPicture = "";

        if (API_AM_Info.IsInTuto)
        {
            if (string.IsNullOrEmpty(TutoManager.Instance.tempSecretary))
            {
                secretaryPicture = TUTORIAL_AVATAR;
            }
            else
            {
                secretaryPicture = TutoManager.Instance.tempSecretary;
            }
        }
        else
        {
            secretaryPicture = airline.profile.secretaryPicture;
        }


        StartCoroutine(LoadSecretaryPicture(secretaryPicture));
    }

    IEnumerator LoadSecretaryPicture(string secretaryPicture)
    {

        //load HD
        if (AMTools.IsHd)
        {
            // Yielding false waits one frame before checking again.
            while (!LoadingScreen.BundleInitialized)
            {
                yield return false;
            }

            // The asset name is SDSubFolderPath, an underscore and the picture name; for example,
            // Sec and avatar8 give Sec_avatar8.
            AssetBundleLoadAssetOperation operation = AssetBundleManager.LoadAssetAsync("texturehd",
                new AssetData(SDSubFolderPath + "_" + secretaryPicture, "Texture"));
            yield return operation;
            Texture2D pictureHD = operation.GetAsset<Texture>() as Texture2D;

            if (pictureHD == null)
            {
                //charge la version SD
                yield return StartCoroutine(LoadLocalTexture(secretaryPicture));
            }
            else
            {
                GetComponent<UITexture>().mainTexture = pictureHD;
            }
        }
        else
        {
            yield return StartCoroutine(LoadLocalTexture(secretaryPicture));
        }
    }

    IEnumerator LoadLocalTexture(string secretaryPicture)
    {
        // With AvatarsSD, Sec and avatar8 this loads AvatarsSD/Sec/Sec_avatar8; a missing asset
        // comes back null and clears the texture.
        ResourceRequest secretaryPictureRequest = Resources.LoadAsync<Texture2D>(SDFolderPath + "/" + SDSubFolderPath + "/" + SDSubFolderPath + "_" + secretaryPicture);
        yield return secretaryPictureRequest;
        GetComponent<UITexture>().mainTexture = secretaryPictureRequest.asset as Texture2D;
    }
}
