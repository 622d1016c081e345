/// <summary>
/// The code's hidden strings (global namespace: files of every namespace call it). Their texts are
/// not in this tree: each id gives back only its own digits.
/// </summary>
internal static class StringTable
{
	internal static string qtp(int id) => id.ToString();
	internal static string Get(int id) => id.ToString();
}
