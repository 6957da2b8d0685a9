/*
 * Serves a fixed set of 350 strings that are decoded on demand from one shared UTF-8 byte buffer,
 * with each getter owning one slot of a parallel string cache. A getter reads its slot first. Only
 * while that slot is still null does it call Decode with its own index, byte offset and byte
 * length. Decode stores the result, so later calls return the same string object without decoding
 * again. The byte ranges sit back to back in index order, so the buffer must be filled and the
 * cache allocated before any getter runs.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Framework;

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
internal partial class StringPool
{
	/// <summary>
	/// Holds every encoded string end to end, and each getter reads its own half-open range from
	/// offset to offset plus length. It must be at least 4516 bytes long, because the last range
	/// (Get349) starts at 4494 and spans 22 bytes. If it is null, the first uncached getter throws
	/// ArgumentNullException from Encoding.GetString. If it is shorter than a requested range,
	/// GetString throws ArgumentOutOfRangeException for that getter only, and getters whose ranges
	/// fit still work.
	/// </summary>
	internal static byte[] data;

	/// <summary>
	/// Holds one slot per getter, indexed by the number in the getter's name, where null means not
	/// yet decoded. It needs at least 350 slots, because Get349 uses index 349. A shorter array
	/// makes the larger getters throw IndexOutOfRangeException, and a null array throws
	/// NullReferenceException on any getter call. If a slot already holds a non-null string before
	/// first use, that getter returns it and never reads data.
	/// </summary>
	internal static string[] cache;

	/// <summary>
	/// Turns one byte range into a string and memoizes it: it decodes length bytes starting at
	/// offset as UTF-8, writes the text into cache[index], and returns that same instance. Length
	/// counts bytes, not characters, so a range that holds multi-byte sequences yields a shorter
	/// string, and invalid sequences decode to U+FFFD. The three arguments are not checked against
	/// each other; the caller must pass an index whose slot belongs to that range.
	/// </summary>
	private static string Decode(int index, int offset, int length)
	{
		// Encoding.UTF8 is a shared static instance, and GetString rejects an offset and length
		// pair that reaches past the end of data before it decodes anything.
		string text = Encoding.UTF8.GetString(data, offset, length);
		// Storing the text before returning is what lets every later call of the same getter skip
		// decoding, and since GetString never returns null, a written slot stays filled. If two
		// threads miss the same slot at once, both decode, both write equal strings and the later
		// write stays, so callers can receive distinct but equal instances.
		cache[index] = text;
		return text;
	}

	/// <summary>
	/// Shows the pattern every getter follows. On the first call cache[0] is null, so Decode(0, 0,
	/// 10) reads bytes 0 through 9 and stores the result in cache[0]. On any later call the ??
	/// operator short-circuits and returns the stored string without touching data.
	/// </summary>
	public static string Get0()
	{
		return cache[0] ?? Decode(0, 0, 10);
	}

	/// <summary>
	/// Each range begins where the previous one ends: Get0 covers 10 bytes from offset 0, so this
	/// range starts at 0 + 10 = 10, and its 8 bytes end just before 18, where Get2 begins. Changing
	/// any length therefore means shifting every later offset by the same amount.
	/// </summary>
	public static string Get1()
	{
		return cache[1] ?? Decode(1, 10, 8);
	}

	public static string Get2()
	{
		return cache[2] ?? Decode(2, 18, 5);
	}

	public static string Get3()
	{
		return cache[3] ?? Decode(3, 23, 10);
	}

	/// <summary>
	/// Takes 46 bytes starting at 33, which is Get3's 23 + 10, and ends at 79. ASCII content gives
	/// 46 characters; any multi-byte UTF-8 content gives fewer.
	/// </summary>
	public static string Get4()
	{
		return cache[4] ?? Decode(4, 33, 46);
	}

	public static string Get5()
	{
		return cache[5] ?? Decode(5, 79, 53);
	}

	public static string Get6()
	{
		return cache[6] ?? Decode(6, 132, 5);
	}

	public static string Get7()
	{
		return cache[7] ?? Decode(7, 137, 5);
	}

	public static string Get8()
	{
		return cache[8] ?? Decode(8, 142, 4);
	}

	public static string Get9()
	{
		return cache[9] ?? Decode(9, 146, 7);
	}

	public static string Get10()
	{
		return cache[10] ?? Decode(10, 153, 8);
	}

	public static string Get11()
	{
		return cache[11] ?? Decode(11, 161, 8);
	}

	public static string Get12()
	{
		return cache[12] ?? Decode(12, 169, 8);
	}

	public static string Get13()
	{
		// Takes 16 bytes from 177 (169 + 8 from Get12), and Get14 then takes 32 bytes from 193.
		// The getters differ only in their constants, so each getter's cost is one cache read
		// after its first call.
		return cache[13] ?? Decode(13, 177, 16);
	}

	public static string Get14()
	{
		return cache[14] ?? Decode(14, 193, 32);
	}

	public static string Get15()
	{
		return cache[15] ?? Decode(15, 225, 11);
	}

	public static string Get16()
	{
		// Takes 41 bytes from 236 to 277, where Get17's 6-byte range starts.
		return cache[16] ?? Decode(16, 236, 41);
	}

	public static string Get17()
	{
		return cache[17] ?? Decode(17, 277, 6);
	}

	public static string Get18()
	{
		// Starts a run of short ranges: Get18 to Get22 each take 2 bytes, at offsets 283, 285,
		// 287, 289 and 291, and Get23 then takes the single byte at 293.
		return cache[18] ?? Decode(18, 283, 2);
	}

	public static string Get19()
	{
		return cache[19] ?? Decode(19, 285, 2);
	}

	public static string Get20()
	{
		return cache[20] ?? Decode(20, 287, 2);
	}

	public static string Get21()
	{
		return cache[21] ?? Decode(21, 289, 2);
	}

	public static string Get22()
	{
		return cache[22] ?? Decode(22, 291, 2);
	}

	public static string Get23()
	{
		return cache[23] ?? Decode(23, 293, 1);
	}

	public static string Get24()
	{
		return cache[24] ?? Decode(24, 294, 4);
	}

	public static string Get25()
	{
		return cache[25] ?? Decode(25, 298, 5);
	}

	public static string Get26()
	{
		return cache[26] ?? Decode(26, 303, 29);
	}

	public static string Get27()
	{
		return cache[27] ?? Decode(27, 332, 6);
	}

	public static string Get28()
	{
		return cache[28] ?? Decode(28, 338, 8);
	}

	public static string Get29()
	{
		return cache[29] ?? Decode(29, 346, 17);
	}

	public static string Get30()
	{
		// Takes a one-byte range at 363. A single byte below 0x80 decodes to the matching ASCII
		// character; a lone byte of 0x80 or more is an incomplete UTF-8 sequence and decodes to
		// U+FFFD.
		return cache[30] ?? Decode(30, 363, 1);
	}

	public static string Get31()
	{
		return cache[31] ?? Decode(31, 364, 2);
	}

	public static string Get32()
	{
		return cache[32] ?? Decode(32, 366, 1);
	}

	public static string Get33()
	{
		return cache[33] ?? Decode(33, 367, 2);
	}

	public static string Get34()
	{
		return cache[34] ?? Decode(34, 369, 4);
	}

	public static string Get35()
	{
		return cache[35] ?? Decode(35, 373, 26);
	}

	public static string Get36()
	{
		return cache[36] ?? Decode(36, 399, 2);
	}

	public static string Get37()
	{
		return cache[37] ?? Decode(37, 401, 7);
	}

	public static string Get38()
	{
		return cache[38] ?? Decode(38, 408, 2);
	}

	public static string Get39()
	{
		return cache[39] ?? Decode(39, 410, 12);
	}

	public static string Get40()
	{
		// Takes 99 bytes from 422 up to 521. However large the range, it is decoded at most once
		// per slot unless two threads race on the first call.
		return cache[40] ?? Decode(40, 422, 99);
	}

	public static string Get41()
	{
		return cache[41] ?? Decode(41, 521, 2);
	}

	public static string Get42()
	{
		return cache[42] ?? Decode(42, 523, 7);
	}

	public static string Get43()
	{
		return cache[43] ?? Decode(43, 530, 20);
	}

	public static string Get44()
	{
		return cache[44] ?? Decode(44, 550, 2);
	}

	public static string Get45()
	{
		return cache[45] ?? Decode(45, 552, 10);
	}

	public static string Get46()
	{
		// Takes the longest range in the pool, 101 bytes from 562 to 663.
		return cache[46] ?? Decode(46, 562, 101);
	}

	public static string Get47()
	{
		return cache[47] ?? Decode(47, 663, 2);
	}

	public static string Get48()
	{
		return cache[48] ?? Decode(48, 665, 7);
	}

	public static string Get49()
	{
		return cache[49] ?? Decode(49, 672, 2);
	}

	public static string Get50()
	{
		return cache[50] ?? Decode(50, 674, 6);
	}

	public static string Get51()
	{
		return cache[51] ?? Decode(51, 680, 2);
	}

	public static string Get52()
	{
		return cache[52] ?? Decode(52, 682, 7);
	}

	public static string Get53()
	{
		return cache[53] ?? Decode(53, 689, 2);
	}

	public static string Get54()
	{
		return cache[54] ?? Decode(54, 691, 5);
	}

	public static string Get55()
	{
		// Takes 54 bytes from 696, which is Get54's 691 + 5, and ends at 750, where the 2-byte
		// range of Get56 starts.
		return cache[55] ?? Decode(55, 696, 54);
	}

	public static string Get56()
	{
		return cache[56] ?? Decode(56, 750, 2);
	}

	public static string Get57()
	{
		return cache[57] ?? Decode(57, 752, 5);
	}

	public static string Get58()
	{
		return cache[58] ?? Decode(58, 757, 73);
	}

	public static string Get59()
	{
		return cache[59] ?? Decode(59, 830, 2);
	}

	public static string Get60()
	{
		return cache[60] ?? Decode(60, 832, 8);
	}

	public static string Get61()
	{
		return cache[61] ?? Decode(61, 840, 2);
	}

	public static string Get62()
	{
		return cache[62] ?? Decode(62, 842, 7);
	}

	public static string Get63()
	{
		return cache[63] ?? Decode(63, 849, 2);
	}

	public static string Get64()
	{
		return cache[64] ?? Decode(64, 851, 6);
	}

	public static string Get65()
	{
		return cache[65] ?? Decode(65, 857, 2);
	}

	public static string Get66()
	{
		return cache[66] ?? Decode(66, 859, 5);
	}

	public static string Get67()
	{
		// Its offset follows from Get66, 859 + 5 = 864, and its 63 bytes end at 927, exactly where
		// Get68 starts.
		return cache[67] ?? Decode(67, 864, 63);
	}

	public static string Get68()
	{
		return cache[68] ?? Decode(68, 927, 2);
	}

	public static string Get69()
	{
		return cache[69] ?? Decode(69, 929, 15);
	}

	public static string Get70()
	{
		// Takes 88 bytes from 944 to 1032, right after Get69's 15 bytes that start at 929.
		return cache[70] ?? Decode(70, 944, 88);
	}

	public static string Get71()
	{
		return cache[71] ?? Decode(71, 1032, 2);
	}

	public static string Get72()
	{
		return cache[72] ?? Decode(72, 1034, 8);
	}

	public static string Get73()
	{
		return cache[73] ?? Decode(73, 1042, 2);
	}

	public static string Get74()
	{
		return cache[74] ?? Decode(74, 1044, 10);
	}

	public static string Get75()
	{
		return cache[75] ?? Decode(75, 1054, 2);
	}

	public static string Get76()
	{
		return cache[76] ?? Decode(76, 1056, 9);
	}

	public static string Get77()
	{
		return cache[77] ?? Decode(77, 1065, 41);
	}

	public static string Get78()
	{
		return cache[78] ?? Decode(78, 1106, 2);
	}

	public static string Get79()
	{
		return cache[79] ?? Decode(79, 1108, 8);
	}

	public static string Get80()
	{
		return cache[80] ?? Decode(80, 1116, 2);
	}

	public static string Get81()
	{
		return cache[81] ?? Decode(81, 1118, 8);
	}

	public static string Get82()
	{
		return cache[82] ?? Decode(82, 1126, 23);
	}

	public static string Get83()
	{
		return cache[83] ?? Decode(83, 1149, 2);
	}

	public static string Get84()
	{
		return cache[84] ?? Decode(84, 1151, 8);
	}

	public static string Get85()
	{
		return cache[85] ?? Decode(85, 1159, 2);
	}

	public static string Get86()
	{
		return cache[86] ?? Decode(86, 1161, 6);
	}

	public static string Get87()
	{
		return cache[87] ?? Decode(87, 1167, 2);
	}

	public static string Get88()
	{
		return cache[88] ?? Decode(88, 1169, 5);
	}

	public static string Get89()
	{
		return cache[89] ?? Decode(89, 1174, 2);
	}

	public static string Get90()
	{
		return cache[90] ?? Decode(90, 1176, 6);
	}

	public static string Get91()
	{
		return cache[91] ?? Decode(91, 1182, 2);
	}

	public static string Get92()
	{
		return cache[92] ?? Decode(92, 1184, 7);
	}

	public static string Get93()
	{
		// Takes 62 bytes starting at 1191 (Get92's 1184 + 7) and ending at 1253.
		return cache[93] ?? Decode(93, 1191, 62);
	}

	public static string Get94()
	{
		return cache[94] ?? Decode(94, 1253, 2);
	}

	public static string Get95()
	{
		return cache[95] ?? Decode(95, 1255, 6);
	}

	public static string Get96()
	{
		return cache[96] ?? Decode(96, 1261, 2);
	}

	public static string Get97()
	{
		return cache[97] ?? Decode(97, 1263, 7);
	}

	public static string Get98()
	{
		return cache[98] ?? Decode(98, 1270, 23);
	}

	public static string Get99()
	{
		return cache[99] ?? Decode(99, 1293, 2);
	}

	public static string Get100()
	{
		return cache[100] ?? Decode(100, 1295, 3);
	}

	public static string Get101()
	{
		return cache[101] ?? Decode(101, 1298, 2);
	}

	public static string Get102()
	{
		return cache[102] ?? Decode(102, 1300, 10);
	}

	public static string Get103()
	{
		// Takes 90 bytes from 1310, and 1310 + 90 = 1400 is the offset Get104 uses.
		return cache[103] ?? Decode(103, 1310, 90);
	}

	public static string Get104()
	{
		return cache[104] ?? Decode(104, 1400, 2);
	}

	public static string Get105()
	{
		return cache[105] ?? Decode(105, 1402, 7);
	}

	public static string Get106()
	{
		return cache[106] ?? Decode(106, 1409, 62);
	}

	public static string Get107()
	{
		return cache[107] ?? Decode(107, 1471, 2);
	}

	public static string Get108()
	{
		return cache[108] ?? Decode(108, 1473, 8);
	}

	public static string Get109()
	{
		return cache[109] ?? Decode(109, 1481, 2);
	}

	public static string Get110()
	{
		return cache[110] ?? Decode(110, 1483, 5);
	}

	public static string Get111()
	{
		return cache[111] ?? Decode(111, 1488, 2);
	}

	public static string Get112()
	{
		return cache[112] ?? Decode(112, 1490, 10);
	}

	public static string Get113()
	{
		return cache[113] ?? Decode(113, 1500, 43);
	}

	public static string Get114()
	{
		return cache[114] ?? Decode(114, 1543, 2);
	}

	public static string Get115()
	{
		return cache[115] ?? Decode(115, 1545, 5);
	}

	public static string Get116()
	{
		return cache[116] ?? Decode(116, 1550, 2);
	}

	public static string Get117()
	{
		return cache[117] ?? Decode(117, 1552, 7);
	}

	public static string Get118()
	{
		// Takes the only range of exactly 100 bytes, from 1559 to 1659, second in size only to
		// Get46.
		return cache[118] ?? Decode(118, 1559, 100);
	}

	public static string Get119()
	{
		return cache[119] ?? Decode(119, 1659, 2);
	}

	public static string Get120()
	{
		return cache[120] ?? Decode(120, 1661, 7);
	}

	public static string Get121()
	{
		return cache[121] ?? Decode(121, 1668, 2);
	}

	public static string Get122()
	{
		return cache[122] ?? Decode(122, 1670, 6);
	}

	public static string Get123()
	{
		// Takes 85 bytes from 1676, ending at 1761 where Get124's 2-byte range begins.
		return cache[123] ?? Decode(123, 1676, 85);
	}

	public static string Get124()
	{
		return cache[124] ?? Decode(124, 1761, 2);
	}

	public static string Get125()
	{
		return cache[125] ?? Decode(125, 1763, 8);
	}

	public static string Get126()
	{
		return cache[126] ?? Decode(126, 1771, 76);
	}

	public static string Get127()
	{
		return cache[127] ?? Decode(127, 1847, 2);
	}

	public static string Get128()
	{
		return cache[128] ?? Decode(128, 1849, 7);
	}

	public static string Get129()
	{
		return cache[129] ?? Decode(129, 1856, 2);
	}

	public static string Get130()
	{
		return cache[130] ?? Decode(130, 1858, 6);
	}

	public static string Get131()
	{
		return cache[131] ?? Decode(131, 1864, 2);
	}

	public static string Get132()
	{
		return cache[132] ?? Decode(132, 1866, 9);
	}

	public static string Get133()
	{
		// Takes 79 bytes from 1875 to 1954.
		return cache[133] ?? Decode(133, 1875, 79);
	}

	public static string Get134()
	{
		return cache[134] ?? Decode(134, 1954, 2);
	}

	public static string Get135()
	{
		return cache[135] ?? Decode(135, 1956, 7);
	}

	public static string Get136()
	{
		return cache[136] ?? Decode(136, 1963, 2);
	}

	public static string Get137()
	{
		return cache[137] ?? Decode(137, 1965, 9);
	}

	public static string Get138()
	{
		return cache[138] ?? Decode(138, 1974, 2);
	}

	public static string Get139()
	{
		return cache[139] ?? Decode(139, 1976, 5);
	}

	public static string Get140()
	{
		return cache[140] ?? Decode(140, 1981, 2);
	}

	public static string Get141()
	{
		return cache[141] ?? Decode(141, 1983, 8);
	}

	public static string Get142()
	{
		return cache[142] ?? Decode(142, 1991, 24);
	}

	public static string Get143()
	{
		return cache[143] ?? Decode(143, 2015, 2);
	}

	public static string Get144()
	{
		return cache[144] ?? Decode(144, 2017, 4);
	}

	public static string Get145()
	{
		return cache[145] ?? Decode(145, 2021, 2);
	}

	public static string Get146()
	{
		return cache[146] ?? Decode(146, 2023, 7);
	}

	public static string Get147()
	{
		return cache[147] ?? Decode(147, 2030, 24);
	}

	public static string Get148()
	{
		return cache[148] ?? Decode(148, 2054, 2);
	}

	public static string Get149()
	{
		return cache[149] ?? Decode(149, 2056, 5);
	}

	public static string Get150()
	{
		return cache[150] ?? Decode(150, 2061, 2);
	}

	public static string Get151()
	{
		return cache[151] ?? Decode(151, 2063, 6);
	}

	public static string Get152()
	{
		return cache[152] ?? Decode(152, 2069, 21);
	}

	public static string Get153()
	{
		return cache[153] ?? Decode(153, 2090, 2);
	}

	public static string Get154()
	{
		return cache[154] ?? Decode(154, 2092, 9);
	}

	public static string Get155()
	{
		return cache[155] ?? Decode(155, 2101, 2);
	}

	public static string Get156()
	{
		return cache[156] ?? Decode(156, 2103, 5);
	}

	public static string Get157()
	{
		return cache[157] ?? Decode(157, 2108, 2);
	}

	public static string Get158()
	{
		return cache[158] ?? Decode(158, 2110, 10);
	}

	public static string Get159()
	{
		return cache[159] ?? Decode(159, 2120, 2);
	}

	public static string Get160()
	{
		return cache[160] ?? Decode(160, 2122, 7);
	}

	public static string Get161()
	{
		return cache[161] ?? Decode(161, 2129, 2);
	}

	public static string Get162()
	{
		return cache[162] ?? Decode(162, 2131, 5);
	}

	public static string Get163()
	{
		// Its offset comes from Get162, 2131 + 5 = 2136, and its 27 bytes end at 2163, where
		// Get164 begins.
		return cache[163] ?? Decode(163, 2136, 27);
	}

	public static string Get164()
	{
		return cache[164] ?? Decode(164, 2163, 6);
	}

	public static string Get165()
	{
		return cache[165] ?? Decode(165, 2169, 7);
	}

	public static string Get166()
	{
		return cache[166] ?? Decode(166, 2176, 7);
	}

	public static string Get167()
	{
		return cache[167] ?? Decode(167, 2183, 4);
	}

	public static string Get168()
	{
		return cache[168] ?? Decode(168, 2187, 8);
	}

	public static string Get169()
	{
		return cache[169] ?? Decode(169, 2195, 9);
	}

	public static string Get170()
	{
		return cache[170] ?? Decode(170, 2204, 5);
	}

	public static string Get171()
	{
		return cache[171] ?? Decode(171, 2209, 6);
	}

	public static string Get172()
	{
		return cache[172] ?? Decode(172, 2215, 11);
	}

	public static string Get173()
	{
		return cache[173] ?? Decode(173, 2226, 15);
	}

	public static string Get174()
	{
		return cache[174] ?? Decode(174, 2241, 14);
	}

	public static string Get175()
	{
		return cache[175] ?? Decode(175, 2255, 18);
	}

	public static string Get176()
	{
		return cache[176] ?? Decode(176, 2273, 5);
	}

	public static string Get177()
	{
		return cache[177] ?? Decode(177, 2278, 5);
	}

	public static string Get178()
	{
		return cache[178] ?? Decode(178, 2283, 16);
	}

	public static string Get179()
	{
		return cache[179] ?? Decode(179, 2299, 16);
	}

	public static string Get180()
	{
		return cache[180] ?? Decode(180, 2315, 5);
	}

	public static string Get181()
	{
		return cache[181] ?? Decode(181, 2320, 29);
	}

	public static string Get182()
	{
		return cache[182] ?? Decode(182, 2349, 37);
	}

	public static string Get183()
	{
		return cache[183] ?? Decode(183, 2386, 39);
	}

	public static string Get184()
	{
		return cache[184] ?? Decode(184, 2425, 48);
	}

	public static string Get185()
	{
		return cache[185] ?? Decode(185, 2473, 32);
	}

	public static string Get186()
	{
		// Takes 75 bytes from 2505 through 2579. No member of this class clears a cache slot, so
		// once decoded this string is returned for as long as the cache array is kept.
		return cache[186] ?? Decode(186, 2505, 75);
	}

	public static string Get187()
	{
		return cache[187] ?? Decode(187, 2580, 4);
	}

	public static string Get188()
	{
		return cache[188] ?? Decode(188, 2584, 7);
	}

	public static string Get189()
	{
		return cache[189] ?? Decode(189, 2591, 11);
	}

	public static string Get190()
	{
		return cache[190] ?? Decode(190, 2602, 6);
	}

	public static string Get191()
	{
		return cache[191] ?? Decode(191, 2608, 9);
	}

	public static string Get192()
	{
		return cache[192] ?? Decode(192, 2617, 17);
	}

	public static string Get193()
	{
		return cache[193] ?? Decode(193, 2634, 8);
	}

	public static string Get194()
	{
		return cache[194] ?? Decode(194, 2642, 16);
	}

	public static string Get195()
	{
		return cache[195] ?? Decode(195, 2658, 22);
	}

	public static string Get196()
	{
		return cache[196] ?? Decode(196, 2680, 9);
	}

	public static string Get197()
	{
		return cache[197] ?? Decode(197, 2689, 11);
	}

	public static string Get198()
	{
		return cache[198] ?? Decode(198, 2700, 22);
	}

	public static string Get199()
	{
		// Takes 29 bytes from 2722, and its end at 2751 is where Get200's 3-byte range starts.
		return cache[199] ?? Decode(199, 2722, 29);
	}

	public static string Get200()
	{
		return cache[200] ?? Decode(200, 2751, 3);
	}

	public static string Get201()
	{
		return cache[201] ?? Decode(201, 2754, 9);
	}

	public static string Get202()
	{
		return cache[202] ?? Decode(202, 2763, 5);
	}

	public static string Get203()
	{
		return cache[203] ?? Decode(203, 2768, 5);
	}

	public static string Get204()
	{
		return cache[204] ?? Decode(204, 2773, 8);
	}

	public static string Get205()
	{
		return cache[205] ?? Decode(205, 2781, 6);
	}

	public static string Get206()
	{
		return cache[206] ?? Decode(206, 2787, 5);
	}

	public static string Get207()
	{
		return cache[207] ?? Decode(207, 2792, 4);
	}

	public static string Get208()
	{
		return cache[208] ?? Decode(208, 2796, 6);
	}

	public static string Get209()
	{
		return cache[209] ?? Decode(209, 2802, 4);
	}

	public static string Get210()
	{
		return cache[210] ?? Decode(210, 2806, 5);
	}

	public static string Get211()
	{
		return cache[211] ?? Decode(211, 2811, 5);
	}

	public static string Get212()
	{
		return cache[212] ?? Decode(212, 2816, 7);
	}

	public static string Get213()
	{
		return cache[213] ?? Decode(213, 2823, 3);
	}

	public static string Get214()
	{
		return cache[214] ?? Decode(214, 2826, 4);
	}

	public static string Get215()
	{
		return cache[215] ?? Decode(215, 2830, 9);
	}

	public static string Get216()
	{
		return cache[216] ?? Decode(216, 2839, 13);
	}

	public static string Get217()
	{
		return cache[217] ?? Decode(217, 2852, 6);
	}

	public static string Get218()
	{
		return cache[218] ?? Decode(218, 2858, 17);
	}

	public static string Get219()
	{
		return cache[219] ?? Decode(219, 2875, 40);
	}

	public static string Get220()
	{
		return cache[220] ?? Decode(220, 2915, 7);
	}

	public static string Get221()
	{
		return cache[221] ?? Decode(221, 2922, 6);
	}

	public static string Get222()
	{
		return cache[222] ?? Decode(222, 2928, 5);
	}

	public static string Get223()
	{
		return cache[223] ?? Decode(223, 2933, 13);
	}

	public static string Get224()
	{
		return cache[224] ?? Decode(224, 2946, 14);
	}

	public static string Get225()
	{
		return cache[225] ?? Decode(225, 2960, 12);
	}

	public static string Get226()
	{
		// Get226 takes 54 bytes from 2972 and Get227 takes 57 bytes right after, from 3026 to
		// 3083.
		return cache[226] ?? Decode(226, 2972, 54);
	}

	public static string Get227()
	{
		return cache[227] ?? Decode(227, 3026, 57);
	}

	public static string Get228()
	{
		return cache[228] ?? Decode(228, 3083, 4);
	}

	public static string Get229()
	{
		return cache[229] ?? Decode(229, 3087, 4);
	}

	public static string Get230()
	{
		return cache[230] ?? Decode(230, 3091, 7);
	}

	public static string Get231()
	{
		return cache[231] ?? Decode(231, 3098, 17);
	}

	public static string Get232()
	{
		return cache[232] ?? Decode(232, 3115, 13);
	}

	public static string Get233()
	{
		return cache[233] ?? Decode(233, 3128, 13);
	}

	public static string Get234()
	{
		return cache[234] ?? Decode(234, 3141, 8);
	}

	public static string Get235()
	{
		return cache[235] ?? Decode(235, 3149, 6);
	}

	public static string Get236()
	{
		return cache[236] ?? Decode(236, 3155, 15);
	}

	public static string Get237()
	{
		// Get237 and Get238 each cover one byte, at 3170 and 3171, and Get239 then takes 46 bytes
		// from 3172.
		return cache[237] ?? Decode(237, 3170, 1);
	}

	public static string Get238()
	{
		return cache[238] ?? Decode(238, 3171, 1);
	}

	public static string Get239()
	{
		return cache[239] ?? Decode(239, 3172, 46);
	}

	public static string Get240()
	{
		return cache[240] ?? Decode(240, 3218, 8);
	}

	public static string Get241()
	{
		return cache[241] ?? Decode(241, 3226, 2);
	}

	public static string Get242()
	{
		return cache[242] ?? Decode(242, 3228, 6);
	}

	public static string Get243()
	{
		return cache[243] ?? Decode(243, 3234, 7);
	}

	public static string Get244()
	{
		return cache[244] ?? Decode(244, 3241, 3);
	}

	public static string Get245()
	{
		return cache[245] ?? Decode(245, 3244, 4);
	}

	public static string Get246()
	{
		return cache[246] ?? Decode(246, 3248, 4);
	}

	public static string Get247()
	{
		return cache[247] ?? Decode(247, 3252, 3);
	}

	public static string Get248()
	{
		return cache[248] ?? Decode(248, 3255, 6);
	}

	public static string Get249()
	{
		return cache[249] ?? Decode(249, 3261, 7);
	}

	public static string Get250()
	{
		return cache[250] ?? Decode(250, 3268, 5);
	}

	public static string Get251()
	{
		return cache[251] ?? Decode(251, 3273, 3);
	}

	public static string Get252()
	{
		// Get252 and Get253 take one byte each, at 3276 and 3277. Get254 through Get262 then
		// alternate between three-byte and one-byte ranges and end at 3297.
		return cache[252] ?? Decode(252, 3276, 1);
	}

	public static string Get253()
	{
		return cache[253] ?? Decode(253, 3277, 1);
	}

	public static string Get254()
	{
		return cache[254] ?? Decode(254, 3278, 3);
	}

	public static string Get255()
	{
		return cache[255] ?? Decode(255, 3281, 1);
	}

	public static string Get256()
	{
		return cache[256] ?? Decode(256, 3282, 3);
	}

	public static string Get257()
	{
		return cache[257] ?? Decode(257, 3285, 1);
	}

	public static string Get258()
	{
		return cache[258] ?? Decode(258, 3286, 3);
	}

	public static string Get259()
	{
		return cache[259] ?? Decode(259, 3289, 1);
	}

	public static string Get260()
	{
		return cache[260] ?? Decode(260, 3290, 3);
	}

	public static string Get261()
	{
		return cache[261] ?? Decode(261, 3293, 1);
	}

	public static string Get262()
	{
		return cache[262] ?? Decode(262, 3294, 3);
	}

	public static string Get263()
	{
		return cache[263] ?? Decode(263, 3297, 7);
	}

	public static string Get264()
	{
		return cache[264] ?? Decode(264, 3304, 1);
	}

	public static string Get265()
	{
		return cache[265] ?? Decode(265, 3305, 4);
	}

	public static string Get266()
	{
		return cache[266] ?? Decode(266, 3309, 7);
	}

	public static string Get267()
	{
		return cache[267] ?? Decode(267, 3316, 3);
	}

	public static string Get268()
	{
		// Takes 26 bytes from 3319 (3316 + 3 from Get267) to 3345.
		return cache[268] ?? Decode(268, 3319, 26);
	}

	public static string Get269()
	{
		return cache[269] ?? Decode(269, 3345, 9);
	}

	public static string Get270()
	{
		return cache[270] ?? Decode(270, 3354, 40);
	}

	public static string Get271()
	{
		return cache[271] ?? Decode(271, 3394, 10);
	}

	public static string Get272()
	{
		return cache[272] ?? Decode(272, 3404, 11);
	}

	public static string Get273()
	{
		return cache[273] ?? Decode(273, 3415, 8);
	}

	public static string Get274()
	{
		return cache[274] ?? Decode(274, 3423, 21);
	}

	public static string Get275()
	{
		return cache[275] ?? Decode(275, 3444, 4);
	}

	public static string Get276()
	{
		return cache[276] ?? Decode(276, 3448, 12);
	}

	public static string Get277()
	{
		return cache[277] ?? Decode(277, 3460, 9);
	}

	public static string Get278()
	{
		return cache[278] ?? Decode(278, 3469, 5);
	}

	public static string Get279()
	{
		return cache[279] ?? Decode(279, 3474, 3);
	}

	public static string Get280()
	{
		return cache[280] ?? Decode(280, 3477, 4);
	}

	public static string Get281()
	{
		return cache[281] ?? Decode(281, 3481, 3);
	}

	public static string Get282()
	{
		return cache[282] ?? Decode(282, 3484, 3);
	}

	public static string Get283()
	{
		return cache[283] ?? Decode(283, 3487, 9);
	}

	public static string Get284()
	{
		return cache[284] ?? Decode(284, 3496, 9);
	}

	public static string Get285()
	{
		return cache[285] ?? Decode(285, 3505, 4);
	}

	public static string Get286()
	{
		return cache[286] ?? Decode(286, 3509, 4);
	}

	public static string Get287()
	{
		return cache[287] ?? Decode(287, 3513, 5);
	}

	public static string Get288()
	{
		return cache[288] ?? Decode(288, 3518, 11);
	}

	public static string Get289()
	{
		return cache[289] ?? Decode(289, 3529, 28);
	}

	public static string Get290()
	{
		return cache[290] ?? Decode(290, 3557, 3);
	}

	public static string Get291()
	{
		return cache[291] ?? Decode(291, 3560, 12);
	}

	public static string Get292()
	{
		// Takes 66 bytes from 3572 to 3638, which is the start of Get293's 48-byte range.
		return cache[292] ?? Decode(292, 3572, 66);
	}

	public static string Get293()
	{
		return cache[293] ?? Decode(293, 3638, 48);
	}

	public static string Get294()
	{
		return cache[294] ?? Decode(294, 3686, 1);
	}

	public static string Get295()
	{
		return cache[295] ?? Decode(295, 3687, 1);
	}

	public static string Get296()
	{
		return cache[296] ?? Decode(296, 3688, 12);
	}

	public static string Get297()
	{
		return cache[297] ?? Decode(297, 3700, 10);
	}

	public static string Get298()
	{
		return cache[298] ?? Decode(298, 3710, 21);
	}

	public static string Get299()
	{
		return cache[299] ?? Decode(299, 3731, 25);
	}

	public static string Get300()
	{
		// Get300 through Get302 take 31, 36 and 39 bytes back to back, covering 3756 up to 3862.
		return cache[300] ?? Decode(300, 3756, 31);
	}

	public static string Get301()
	{
		return cache[301] ?? Decode(301, 3787, 36);
	}

	public static string Get302()
	{
		return cache[302] ?? Decode(302, 3823, 39);
	}

	public static string Get303()
	{
		return cache[303] ?? Decode(303, 3862, 1);
	}

	public static string Get304()
	{
		return cache[304] ?? Decode(304, 3863, 9);
	}

	public static string Get305()
	{
		return cache[305] ?? Decode(305, 3872, 1);
	}

	public static string Get306()
	{
		// Takes 65 bytes starting at 3873, right after the single byte Get305 reads at 3872.
		return cache[306] ?? Decode(306, 3873, 65);
	}

	public static string Get307()
	{
		return cache[307] ?? Decode(307, 3938, 30);
	}

	public static string Get308()
	{
		return cache[308] ?? Decode(308, 3968, 38);
	}

	public static string Get309()
	{
		return cache[309] ?? Decode(309, 4006, 27);
	}

	public static string Get310()
	{
		// Takes 67 bytes from 4033 to 4100, followed by Get311's 35 bytes up to 4135.
		return cache[310] ?? Decode(310, 4033, 67);
	}

	public static string Get311()
	{
		return cache[311] ?? Decode(311, 4100, 35);
	}

	public static string Get312()
	{
		return cache[312] ?? Decode(312, 4135, 1);
	}

	public static string Get313()
	{
		return cache[313] ?? Decode(313, 4136, 1);
	}

	public static string Get314()
	{
		return cache[314] ?? Decode(314, 4137, 7);
	}

	public static string Get315()
	{
		return cache[315] ?? Decode(315, 4144, 3);
	}

	public static string Get316()
	{
		return cache[316] ?? Decode(316, 4147, 2);
	}

	public static string Get317()
	{
		return cache[317] ?? Decode(317, 4149, 3);
	}

	public static string Get318()
	{
		return cache[318] ?? Decode(318, 4152, 11);
	}

	public static string Get319()
	{
		return cache[319] ?? Decode(319, 4163, 7);
	}

	public static string Get320()
	{
		return cache[320] ?? Decode(320, 4170, 2);
	}

	public static string Get321()
	{
		return cache[321] ?? Decode(321, 4172, 9);
	}

	public static string Get322()
	{
		return cache[322] ?? Decode(322, 4181, 3);
	}

	public static string Get323()
	{
		return cache[323] ?? Decode(323, 4184, 4);
	}

	public static string Get324()
	{
		return cache[324] ?? Decode(324, 4188, 10);
	}

	public static string Get325()
	{
		return cache[325] ?? Decode(325, 4198, 12);
	}

	public static string Get326()
	{
		return cache[326] ?? Decode(326, 4210, 4);
	}

	public static string Get327()
	{
		return cache[327] ?? Decode(327, 4214, 4);
	}

	public static string Get328()
	{
		return cache[328] ?? Decode(328, 4218, 5);
	}

	public static string Get329()
	{
		// Takes 40 bytes from 4223 to 4263.
		return cache[329] ?? Decode(329, 4223, 40);
	}

	public static string Get330()
	{
		return cache[330] ?? Decode(330, 4263, 2);
	}

	public static string Get331()
	{
		return cache[331] ?? Decode(331, 4265, 4);
	}

	public static string Get332()
	{
		// Get332 through Get342 each take one or two bytes, together spanning 4269 up to 4285.
		// Even these tiny ranges allocate and cache their own string on first use.
		return cache[332] ?? Decode(332, 4269, 1);
	}

	public static string Get333()
	{
		return cache[333] ?? Decode(333, 4270, 2);
	}

	public static string Get334()
	{
		return cache[334] ?? Decode(334, 4272, 1);
	}

	public static string Get335()
	{
		return cache[335] ?? Decode(335, 4273, 1);
	}

	public static string Get336()
	{
		return cache[336] ?? Decode(336, 4274, 1);
	}

	public static string Get337()
	{
		return cache[337] ?? Decode(337, 4275, 2);
	}

	public static string Get338()
	{
		return cache[338] ?? Decode(338, 4277, 2);
	}

	public static string Get339()
	{
		return cache[339] ?? Decode(339, 4279, 2);
	}

	public static string Get340()
	{
		return cache[340] ?? Decode(340, 4281, 2);
	}

	public static string Get341()
	{
		return cache[341] ?? Decode(341, 4283, 1);
	}

	public static string Get342()
	{
		return cache[342] ?? Decode(342, 4284, 1);
	}

	public static string Get343()
	{
		// From here to the end, seven longer ranges follow back to back: 29, 32, 34, 34, 35, 45
		// and 22 bytes, starting at 4285.
		return cache[343] ?? Decode(343, 4285, 29);
	}

	public static string Get344()
	{
		return cache[344] ?? Decode(344, 4314, 32);
	}

	public static string Get345()
	{
		return cache[345] ?? Decode(345, 4346, 34);
	}

	public static string Get346()
	{
		return cache[346] ?? Decode(346, 4380, 34);
	}

	public static string Get347()
	{
		return cache[347] ?? Decode(347, 4414, 35);
	}

	public static string Get348()
	{
		return cache[348] ?? Decode(348, 4449, 45);
	}

	public static string Get349()
	{
		// Takes the final range: 4494 + 22 = 4516 is the furthest byte any getter reads. Index 349
		// is the highest slot any getter uses.
		return cache[349] ?? Decode(349, 4494, 22);
	}
}
