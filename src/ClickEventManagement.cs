/*
 * Flags that one screen of the CateList scene raises when it opens another; the opened screen's
 * controller sees its flag in Update, builds itself and lowers it. CanvasNameInCateScene names the
 * canvas that was opened last.
 */
public class ClickEventManagement
{
	public static bool IsClickImageListScene = false;

	public static bool IsClickWorkShopScene = false;

	public static bool IsClickShareScene = false;

	public static bool IsClickMyWorkScene = false;

	public static string CanvasNameInCateScene;
}
