/// <summary>
/// Unity-serializable holder for one URL, stored in a private serialized field.
/// </summary>
[System.Serializable]
public class ConversionData {
	[UnityEngine.SerializeField] private string url;

	public ConversionData (string url)
	{
		this.url = url;
	}

	public string Url {
		get{ return url; }
		set{ 
			url = value; 
		}
	}
}
