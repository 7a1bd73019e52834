// The sort choices of the footer's "filter type" list (FooterSelectFilterTypeButton.FilterType), in the list's order,
// written from the network and planning filter handlers that switch on them.
public static class TypeButton
{
	public const int FirstTypeButton = 0;
	public const int SecondTypeButton = 1;
	public const int ThirdTypeButton = 2;
	public const int FourthTypeButton = 3;
	public const int FifthTypeButton = 4;
	public const int SixthTypeButton = 5;
	public const int SeventhTypeButton = 6;
	public const int EighthTypeButton = 7;
	public const int NinethTypeButton = 8;
	public const int TenthTypeButton = 9;
}
