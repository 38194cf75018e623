// Stand-in for Unity's KeyCode, RuntimePlatform, SystemLanguage, FontStyle, FilterMode and TextureFormat enums (no engine here)
namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27,
	}

	public enum RuntimePlatform
	{
		IPhonePlayer = 8,
		Android = 11,
	}

	public enum SystemLanguage
	{
		English = 10,
		French = 14,
		German = 15,
	}

	public enum FontStyle
	{
		Normal = 0,
	}

	public enum FilterMode
	{
		Bilinear = 1,
	}

	public enum TextureFormat
	{
		RGBA32 = 4,
	}
}
