// Replacement for NGUI's UISlicedSprite: a sprite drawn with nine-slice borders.
public class UISlicedSprite : UISprite
{
}
