// The game's gauge sprite: an NGUI sprite (colour, fill amount) used by UIGauge and UIDoubleGauge.
public class UISpritePlus : UISprite
{
}
