// A plain stand-in for the NGUI-style UI toolkit's UISprite, not the real one: it keeps its atlas,
// sprite name and fill amount and draws nothing.
public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
	public float fillAmount = 1f;
}
