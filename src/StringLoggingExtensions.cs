/// <summary>
/// Wraps strings in Unity rich-text tags for colour, size, bold and italics. Calls chain, each
/// adding an outer tag, so "hi".Bold().Sized(14) gives
/// &lt;size=14&gt;&lt;b&gt;hi&lt;/b&gt;&lt;/size&gt;.
/// </summary>
public static class StringLoggingExtensions {
	  public static string Colored(this string message, Colors color) {
		    return $"<color={color.ToString()}>{message}</color>";
	  }

	  public static string Colored(this string message, string colorCode) {
		    return $"<color={colorCode}>{message}</color>";
	  }

	  public static string Sized(this string message, int size) {
		    return $"<size={size}>{message}</size>";
	  }

	  public static string Bold(this string message) {
		    return $"<b>{message}</b>";
	  }

	  public static string Italics(this string message) {
		    return $"<i>{message}</i>";
	  }
}
