using System.Collections;

// The mailbox: opens the "Mail" popup on the player's sent messages, or on a new message to a competitor.
public class MailManager
{
	private const string OutcomeCategory = "OutcomeMail";
	private const string WriteCategory = "WriteMail";

	private static MailManager _instance;

	public static MailManager Instance
	{
		get { return _instance ?? (_instance = new MailManager()); }
	}

	public void OpenMailbox()
	{
		Hashtable hash = new Hashtable();
		hash.Add("chosenCategory", OutcomeCategory);
		PopupOpener.HashOpenMail(hash);
	}

	// The answer form that WriteMailCat fills from "id", "ceoName" and "companyName".
	public void ContactCompetitor(int airlineId, string ceoName, string companyName)
	{
		Hashtable hash = new Hashtable();
		hash.Add("chosenCategory", WriteCategory);
		hash.Add("id", airlineId);
		hash.Add("ceoName", ceoName);
		hash.Add("companyName", companyName);
		PopupOpener.HashOpenMail(hash);
	}
}
