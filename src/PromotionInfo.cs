/// <summary>
/// A cross promotion: another app to install; isAvailible is true once its reward was given.
/// </summary>
[System.Serializable]
public class PromotionInfo
{
	public int Index;
	public string Name;
	public string PackageName;
	public bool isAvailible;
}
