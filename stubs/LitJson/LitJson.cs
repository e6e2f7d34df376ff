// Stand-in for LitJson: the game imports the namespace but uses nothing of it, so it is empty. Not the real library.
namespace LitJson
{
	internal static class Placeholder
	{
	}
}
