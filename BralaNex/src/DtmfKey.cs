/*
 * Names the twelve telephone keypad keys: the digits 0 to 9, then star and pound.
 */
namespace BralaNex
{
	public enum DtmfKey
	{
		Key0,
		Key1,
		Key2,
		Key3,
		Key4,
		Key5,
		Key6,
		Key7,
		Key8,
		Key9,
		KeyStar,
		KeyPound
	}
}
