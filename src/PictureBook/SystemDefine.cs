/*
 * Declares two callback delegate types: one taking an int progress value and one taking a bool
 * active state.
 */
namespace PictureBook
{
	public delegate void OnDLProgress(int progress);
}

namespace Common
{
    public delegate void onTapBox(bool isActive);
}
