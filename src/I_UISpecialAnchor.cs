// An anchor kept up to date by UILayoutManager, written from UISpecialLinkedAnchor.
public interface I_UISpecialAnchor
{
	void OptimizedUpdate();
}
