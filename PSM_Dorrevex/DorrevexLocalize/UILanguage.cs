/*
 * Lists the two interface languages the text can use: Japanese and English.
 */
namespace DorrevexLocalize
{
	public enum UILanguage
	{
		Japanese,
		English,
	};
}
