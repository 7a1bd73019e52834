using UnityEngine;

// One sent message in the mailbox list (OutcomeMailCat fills it, then calls Create).
public class Mail : MonoBehaviour {
	public int id;
	public string emitter;
	public string subject;
	public string mailContent;
	public System.DateTime date;

	// Shows the date and the text of the message on the list element.
	public void Create() {
		transform.Find("Date").GetComponent<UILabel>().text = date.ToString("dd/MM/yyyy HH:mm");
		transform.Find("Content").GetComponent<UILabel>().text = mailContent;
	}
}
