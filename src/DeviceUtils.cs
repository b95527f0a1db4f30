/*
 * Maps a hardware machine string to an IphoneModel value and caches both the string and the
 * result. GetIphoneModel fetches the string through GetIphoneModelString and picks a family parser
 * by the string's leading word. That parser tests prefixes in order and falls back to its family's
 * Unknown member. Both caches use a sentinel, an empty string or Unknown, to mean "not yet
 * computed", so no setup call is needed before use.
 */
using UnityEngine;

/// <summary>
/// Devices utils.
/// </summary>
public static class DeviceUtils
{
	/// <summary>
	/// Each device family ends with its own Unknown member, so callers can tell a recognized family
	/// with an unlisted revision apart from a string matching no family, which yields plain
	/// Unknown.
	/// </summary>
	public enum IphoneModel
	{
		iPhone1,
		iPhone3G,
		iPhone3GS,
		iPhone4,
		iPhone4S,
		iPhone5,
		iPhone5C,
		iPhone5S,
		iPhone6Plus,
		iPhone6,
		iPhoneUnknown,
		
		iPod1,
		iPod2,
		iPod3,
		iPod4,
		iPod5,
		iPodUnknown,
		
		iPad1,
		iPad2,
		iPad3,
		iPad4,
		iPadAir,
		iPadAir2,
		iPadMini1,
		iPadMini2,
		iPadMini3,
		iPadUnknown,
		
		Unknown
	}
	
	/// <summary>
	/// Unknown doubles as "not computed", and GetIphoneModel recomputes for as long as the field
	/// holds this value.
	/// </summary>
	private static IphoneModel _model = IphoneModel.Unknown;
	/// <summary>
	/// Empty means "not fetched", and GetIphoneModelString refills it on every call while it stays
	/// empty.
	/// </summary>
	private static string _modelString = string.Empty;
	
	private static string GetIPhoneHWMachine()
	{
		return "";
	}
	
	public static string GetIphoneModelString()
	{
		if (string.IsNullOrEmpty(_modelString))
		{
			_modelString = GetIPhoneHWMachine();
		}
		return _modelString;
	}
	
	public static IphoneModel GetIphoneModel()
	{
		// A family-level result such as iPhoneUnknown differs from Unknown, so it is cached. A
		// string matching no family prefix leaves Unknown and is parsed again on the next call.
		if (_model == IphoneModel.Unknown)
		{
			string a = GetIphoneModelString();

			if (a.StartsWith("iPhone"))
			{
				_model = GetIphoneModel(a);
			}
			else if (a.StartsWith("iPod"))
			{
				_model = GetIpodModel(a);
			}
			else if (a.StartsWith("iPad"))
			{
				_model = GetIpadModel(a);
			}
		}
		return _model;
	}
	
	private static IphoneModel GetIphoneModel(string iPhoneHWMachine)
	{
		// Checks run top to bottom and the first matching prefix wins, so the order sets the
		// result. For example, "iPhone5,3" fails the 5,1 and 5,2 tests and then yields iPhone5C.
		if (GetIphoneModelString().StartsWith("iPhone1,1")) return IphoneModel.iPhone1;
		else if (GetIphoneModelString().StartsWith("iPhone1,2")) return IphoneModel.iPhone3G;
		else if (GetIphoneModelString().StartsWith("iPhone2")) return IphoneModel.iPhone3GS;
		else if (GetIphoneModelString().StartsWith("iPhone3")) return IphoneModel.iPhone4;
		else if (GetIphoneModelString().StartsWith("iPhone4")) return IphoneModel.iPhone4S;
		else if (GetIphoneModelString().StartsWith("iPhone5,1") || GetIphoneModelString().StartsWith("iPhone5,2")) return IphoneModel.iPhone5;
		else if (GetIphoneModelString().StartsWith("iPhone5,3") || GetIphoneModelString().StartsWith("iPhone5,4")) return IphoneModel.iPhone5C;
		else if (GetIphoneModelString().StartsWith("iPhone6")) return IphoneModel.iPhone5S;
		else if (GetIphoneModelString().StartsWith("iPhone7,1")) return IphoneModel.iPhone6Plus;
		else if (GetIphoneModelString().StartsWith("iPhone7,2")) return IphoneModel.iPhone6;
		
		return IphoneModel.iPhoneUnknown;
	}
	
	private static IphoneModel GetIpodModel(string iPhoneHWMachine)
	{
		// Only the major number after "iPod" is tested, so every minor revision maps to the same
		// member.
		if (GetIphoneModelString().StartsWith("iPod1")) return IphoneModel.iPod1;
		else if (GetIphoneModelString().StartsWith("iPod2")) return IphoneModel.iPod2;
		else if (GetIphoneModelString().StartsWith("iPod3")) return IphoneModel.iPod3;
		else if (GetIphoneModelString().StartsWith("iPod4")) return IphoneModel.iPod4;
		else if (GetIphoneModelString().StartsWith("iPod5")) return IphoneModel.iPod5;
		
		return IphoneModel.iPodUnknown;
	}
	
	private static IphoneModel GetIpadModel(string iPhoneHWMachine)
	{
		// Minor revisions are grouped per model. For example, "iPad4,5" fails the 4,1 to 4,3 group
		// and then matches iPadMini2. Any major number 5 other than 5,3 or 5,4 falls through to
		// iPadUnknown.
		if (GetIphoneModelString().StartsWith("iPad1")) return IphoneModel.iPad1;
		else if (GetIphoneModelString().StartsWith("iPad2,1") || 
			GetIphoneModelString().StartsWith("iPad2,2") || 
			GetIphoneModelString().StartsWith("iPad2,3") || 
			GetIphoneModelString().StartsWith("iPad2,4")) return IphoneModel.iPad2;
		else if (GetIphoneModelString().StartsWith("iPad2,5") || 
			GetIphoneModelString().StartsWith("iPad2,6") || 
			GetIphoneModelString().StartsWith("iPad2,7")) return IphoneModel.iPadMini1;
		else if (GetIphoneModelString().StartsWith("iPad3,1") || 
			GetIphoneModelString().StartsWith("iPad3,2") || 
			GetIphoneModelString().StartsWith("iPad3,3")) return IphoneModel.iPad3;
		else if (GetIphoneModelString().StartsWith("iPad3,4") || 
			GetIphoneModelString().StartsWith("iPad3,5") || 
			GetIphoneModelString().StartsWith("iPad3,6")) return IphoneModel.iPad4;
		else if (GetIphoneModelString().StartsWith("iPad4,1") || 
			GetIphoneModelString().StartsWith("iPad4,2") || 
			GetIphoneModelString().StartsWith("iPad4,3")) return IphoneModel.iPadAir;
		else if (GetIphoneModelString().StartsWith("iPad4,4") || 
			GetIphoneModelString().StartsWith("iPad4,5") || 
			GetIphoneModelString().StartsWith("iPad4,6")) return IphoneModel.iPadMini2;
		else if (GetIphoneModelString().StartsWith("iPad4,7") || 
			GetIphoneModelString().StartsWith("iPad4,8") || 
			GetIphoneModelString().StartsWith("iPad4,9")) return IphoneModel.iPadMini3;
		else if (GetIphoneModelString().StartsWith("iPad5,3") || 
			GetIphoneModelString().StartsWith("iPad5,4")) return IphoneModel.iPadAir2;
		
		return IphoneModel.iPadUnknown;
	}	
}
