using System.Globalization;

/// <summary>
/// The remote parameters the game reads.
/// </summary>
public enum RemoteParamName
{
	REPAIR_POPUP_VIDEO_BUTTON_FREQUENCY,
	REPAIR_POPUP_HEALTH_BOOSTER_BUTTON_FREQUENCY,
	DISABLE_REPAIR_KIT_IN_LEVELS,
	HEALTH_BOOSTER_MULTIPLIER,
	REPAIR_WITH_COINS_COST,
	REPAIR_AMOUNT_COINS,
	REPAIR_AMOUNT_REPAIR_KIT,
	REPAIR_AMOUNT_VIDEO,
	REPAIR_AMOUNT_IS_PERCENTAGE,
}

/// <summary>
/// Reads typed remote parameters; an absent or unreadable value gives the default.
/// </summary>
public static class PluginManagerUtil
{
	public static float GetRemoteParameterFloat(RemoteParamName name, float defaultValue)
	{
		return GetRemoteParameterFloat(name.ToString(), defaultValue);
	}

	public static float GetRemoteParameterFloat(string name, float defaultValue)
	{
		float value;
		return float.TryParse(PluginManager.GetRemoteParameter(name), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	public static int GetRemoteParameterInt(string name, int defaultValue)
	{
		int value;
		return int.TryParse(PluginManager.GetRemoteParameter(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	public static bool GetRemoteParamBool(RemoteParamName name, bool defaultValue)
	{
		bool value;
		return bool.TryParse(PluginManager.GetRemoteParameter(name.ToString()), out value) ? value : defaultValue;
	}

	/// <summary>
	/// A list such as "3,7,12"; null when absent or unreadable.
	/// </summary>
	public static int[] GetRemoteParamIntArray(RemoteParamName name)
	{
		string text = PluginManager.GetRemoteParameter(name.ToString());
		if (text == string.Empty)
		{
			return null;
		}

		string[] parts = text.Split(',');
		int[] values = new int[parts.Length];
		for (int i = 0; i < parts.Length; i++)
		{
			if (!int.TryParse(parts[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out values[i]))
			{
				return null;
			}
		}
		return values;
	}
}
