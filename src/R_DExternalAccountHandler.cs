/*
 * Decides where a credential-change request leads, using PlayerPrefs flags: guests get a
 * mail-change popup, then a password-change popup, and everyone else opens the website. Each popup
 * is spawned under the Menu-layer camera and scaled in, and the parent is then told to close this
 * object.
 */
using System;
using UnityEngine;

public class R_DExternalAccountHandler : MonoBehaviour
{
    public GameObject ChangingMailPrefab;
    public GameObject ChangingPasswordPrefab;

    public void HandleCredentialChanges()
    {
        // While the tutorial runs, the request is ignored.
        if (API_AM_Info._isInTuto) return;

        if (PlayerPrefs.HasKey("GUEST"))
        {
            // A missing MailChanged key counts like 0, so the mail popup comes before the password
            // popup.
            if ((PlayerPrefs.HasKey("MailChanged") && PlayerPrefs.GetInt("MailChanged") == 0) || !PlayerPrefs.HasKey("MailChanged"))
            {
                // The timestamp is saved as text in the current culture's format.
                PlayerPrefs.SetString("LastIDAsked", DateTime.Now.ToString());
                GameObject go = NGUITools.AddChild((NGUITools.FindCameraForLayer(LayerMask.NameToLayer("Menu"))).gameObject, ChangingMailPrefab);
                go.GetComponent<TweenScale>().PlayForward();
                transform.parent.SendMessage("CloseForMail", gameObject);
            }
            else if (PlayerPrefs.GetInt("MailChanged") == 1 && PlayerPrefs.GetInt("PasswordChanged") == 0)
            {
                PlayerPrefs.SetString("LastIDAsked", DateTime.Now.ToString());
                GameObject go = NGUITools.AddChild((NGUITools.FindCameraForLayer(LayerMask.NameToLayer("Menu"))).gameObject, ChangingPasswordPrefab);
                go.GetComponent<TweenScale>().PlayForward();
                transform.parent.SendMessage("CloseForMail", gameObject);
            }
            else
            {
                // Guests whose flags call for neither popup fall through to the site.
                Application.OpenURL("http://www.game-site.example");
            }
        }
        else
        {
            Application.OpenURL("http://www.game-site.example");
        }
    }
}
