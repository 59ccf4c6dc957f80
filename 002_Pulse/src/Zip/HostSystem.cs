/*
 * Internal list of ZIP host system codes in hex, consecutive from MSDOS at 0x0 to OSX at 0x13,
 * then WinZipAES at 0x63.
 */
namespace Pulse.Zip
{
	internal enum HostSystem
	{
		MSDOS = 0x0,
		Amiga = 0x1,
		OpenVMS = 0x2,
		Unix = 0x3,
		VM = 0x4,
		AtariST = 0x5,
		OS2 = 0x6,
		Macintosh = 0x7,
		ZSystem = 0x8,
		CPM = 0x9,
		WindowsNT = 0xa,
		MVS = 0xb,
		VSE = 0xc,
		AcornRisc = 0xd,
		VFAT = 0xe,
		AlternateMVS = 0xf,
		BeOS = 0x10,
		Tandem = 0x11,
		OS400 = 0x12,
		OSX = 0x13,
		WinZipAES = 0x63
	}
}
