/*
 * Plain enums used with the platform plugins: ad placement and size, calendar units and in-app
 * purchase outcomes.
 */
namespace PluginProps {

	/// <summary>
	/// AdPos values are distinct powers of two so they can be OR-ed together.
	/// </summary>
	public enum AdPos {
		LEFT = 1,
		TOP = 2,
		RIGHT = 4,
		BOTTOM = 8,
		CENTER_VERTICAL = 16,
		CENTER_HORIZONTAL = 32,
		CENTER = 64
	};
	/// <summary>
	/// Each AdUserPos combines one vertical and one horizontal flag; for example, TOPLEFT is TOP 2
	/// | LEFT 1 = 3, and BOTTOMRIGHT is 8 | 4 = 12.
	/// </summary>
	public enum AdUserPos {
		TOPLEFT = (int)(AdPos.TOP | AdPos.LEFT),
		TOP = (int)(AdPos.TOP | AdPos.CENTER_HORIZONTAL),
		TOPRIGHT = (int)(AdPos.TOP | AdPos.RIGHT),
		LEFT = (int)(AdPos.CENTER_VERTICAL | AdPos.LEFT),
		CENTER = (int)(AdPos.CENTER_VERTICAL | AdPos.CENTER_HORIZONTAL),
		RIGHT = (int)(AdPos.CENTER_VERTICAL | AdPos.RIGHT),
		BOTTOMLEFT = (int)(AdPos.BOTTOM | AdPos.LEFT),
		BOTTOM = (int)(AdPos.BOTTOM | AdPos.CENTER_HORIZONTAL),
		BOTTOMRIGHT = (int)(AdPos.BOTTOM | AdPos.RIGHT)
	};

	public enum AdType {
		BANNER = 1,
		SQUARE = 2,
		LEADERBOARD = 3,
		LARGEBANNER = 4,
		SMARTBANNER = 5
	};

	/// <summary>
	/// AdUserType exposes only two of the AdType values and keeps their numbers.
	/// </summary>
	public enum AdUserType {
		BANNER = (int)AdType.BANNER,
		SQUARE = (int)AdType.SQUARE
	};

	/// <summary>
	/// The bits start at 1 &lt;&lt; 2, so Year is 4 and Week is 256.
	/// </summary>
	public enum CalendarUnit {
		Year = 1 << 2,
		Month = 1 << 3,
		Day = 1 << 4,
		Hour = 1 << 5,
		Minute = 1 << 6,
		Second = 1 << 7,
		Week = 1 << 8
	};


	public enum InAppType {
		InAppNoPayment, InAppNoWantToBuy, InAppWantToBuy, InAppFailed, InAppRestored, InAppRestoredFailed, InAppBuyed, InAppRefound, InAppCanceled, InAppConsumable
	}
}
