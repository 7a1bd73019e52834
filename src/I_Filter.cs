// A filter of sortable content by a key (Filter<TContent, TSelector>), written from its implementer.
public interface I_Filter<TContent, TSelector>
{
}
