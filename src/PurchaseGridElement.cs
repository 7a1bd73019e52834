// Base of the entries of the purchase lists (a hub to buy, a line to open), written from its subclasses and their
// lists: an entry keeps the server's object it shows and offers its purchase button.
using UnityEngine;

public abstract class PurchaseGridElement<T> : ListElement
{
	public UIButton PurchaseButton;

	// The name the entry shows (the airport's name).
	public string title;

	public T Source { get; private set; }

	public virtual void Init(T source, string flagPath)
	{
		Source = source;
		EndLoading();
	}
}
