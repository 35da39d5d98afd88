/*
 * Returns the strings for slots 355 to 708 of the shared static Cache through one accessor per
 * slot, calling DecodeString only when that slot is null. Every accessor has the same shape: the
 * Cache index and DecodeString's first argument are the same number, followed by two more numbers.
 * Across all 354 accessors, each second argument equals the previous accessor's second argument
 * plus its third. That chain runs from 12158 to 23875 with no gap or overlap, so changing one
 * third argument shifts every later second argument. Cache is the only state the accessors share,
 * and no accessor writes to it or calls another.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

namespace App.Text
{
	internal partial class StringTable
	{
		/// <summary>
		/// Returns the string for slot 355, the lowest slot among these accessors; its second
		/// argument, 12158, is also the lowest, so this entry starts the chain that every later
		/// accessor extends.
		/// </summary>
		public static string StringAt355()
		{
			// The ?? operator reads Cache[355] once and returns any non-null value without
			// evaluating DecodeString; only a null slot leads to the call with 355, 12158 and 30.
			return StringTable.Cache[355] ?? StringTable.DecodeString(355, 12158, 30);
		}

		/// <summary>
		/// StringAt356 follows directly from StringAt355, since 12158 + 30 = 12188 is the second
		/// argument here, so the two entries sit back to back with nothing between them.
		/// </summary>
		public static string StringAt356()
		{
			// This method writes nothing into Cache, so while slot 356 stays null each call
			// reaches DecodeString again with the same arguments 356, 12188 and 84.
			return StringTable.Cache[356] ?? StringTable.DecodeString(356, 12188, 84);
		}

		/// <summary>
		/// No lock guards the null check and the call, so two threads that both find Cache[357]
		/// null can each reach DecodeString(357, 12272, 42).
		/// </summary>
		public static string StringAt357()
		{
			// 12188 + 84 = 12272: the previous entry's third argument, 84, is exactly the step
			// from its second argument to this one.
			return StringTable.Cache[357] ?? StringTable.DecodeString(357, 12272, 42);
		}

		/// <summary>
		/// The first argument repeats the Cache index, 358 in both places; an accessor copied from
		/// this one has to change both together, or it would read one slot and pass DecodeString
		/// another.
		/// </summary>
		public static string StringAt358()
		{
			return StringTable.Cache[358] ?? StringTable.DecodeString(358, 12314, 50);
		}

		public static string StringAt359()
		{
			// Tracing slot 359: 12314 + 50 = 12364 comes from StringAt358, and 12364 + 74 = 12438
			// leads on to StringAt360.
			return StringTable.Cache[359] ?? StringTable.DecodeString(359, 12364, 74);
		}

		public static string StringAt360()
		{
			return StringTable.Cache[360] ?? StringTable.DecodeString(360, 12438, 30);
		}

		/// <summary>
		/// With a third argument of only 3, StringAt361 takes the smallest step so far, 12468 + 3 =
		/// 12471, which is the second argument of StringAt362.
		/// </summary>
		public static string StringAt361()
		{
			return StringTable.Cache[361] ?? StringTable.DecodeString(361, 12468, 3);
		}

		public static string StringAt362()
		{
			return StringTable.Cache[362] ?? StringTable.DecodeString(362, 12471, 45);
		}

		public static string StringAt363()
		{
			return StringTable.Cache[363] ?? StringTable.DecodeString(363, 12516, 79);
		}

		/// <summary>
		/// StringAt364 has the largest third argument in this early stretch, 122; 12595 + 122 =
		/// 12717 is what StringAt365 uses, so a large third argument only widens the step to the
		/// next entry.
		/// </summary>
		public static string StringAt364()
		{
			return StringTable.Cache[364] ?? StringTable.DecodeString(364, 12595, 122);
		}

		public static string StringAt365()
		{
			return StringTable.Cache[365] ?? StringTable.DecodeString(365, 12717, 51);
		}

		public static string StringAt366()
		{
			return StringTable.Cache[366] ?? StringTable.DecodeString(366, 12768, 94);
		}

		/// <summary>
		/// StringAt367 and StringAt368 trace as 12862 + 20 = 12882 and 12882 + 26 = 12908, the
		/// second argument of StringAt369.
		/// </summary>
		public static string StringAt367()
		{
			return StringTable.Cache[367] ?? StringTable.DecodeString(367, 12862, 20);
		}

		public static string StringAt368()
		{
			return StringTable.Cache[368] ?? StringTable.DecodeString(368, 12882, 26);
		}

		public static string StringAt369()
		{
			return StringTable.Cache[369] ?? StringTable.DecodeString(369, 12908, 52);
		}

		public static string StringAt370()
		{
			// If DecodeString returns null, the caller receives that null, because the ?? supplies
			// no further fallback after the call.
			return StringTable.Cache[370] ?? StringTable.DecodeString(370, 12960, 41);
		}

		public static string StringAt371()
		{
			return StringTable.Cache[371] ?? StringTable.DecodeString(371, 13001, 44);
		}

		public static string StringAt372()
		{
			return StringTable.Cache[372] ?? StringTable.DecodeString(372, 13045, 53);
		}

		public static string StringAt373()
		{
			return StringTable.Cache[373] ?? StringTable.DecodeString(373, 13098, 51);
		}

		/// <summary>
		/// StringAt374 links 13149 + 64 = 13213 for StringAt375, and StringAt375 then gives 13213 +
		/// 44 = 13257 for StringAt376.
		/// </summary>
		public static string StringAt374()
		{
			return StringTable.Cache[374] ?? StringTable.DecodeString(374, 13149, 64);
		}

		public static string StringAt375()
		{
			return StringTable.Cache[375] ?? StringTable.DecodeString(375, 13213, 44);
		}

		public static string StringAt376()
		{
			return StringTable.Cache[376] ?? StringTable.DecodeString(376, 13257, 49);
		}

		public static string StringAt377()
		{
			return StringTable.Cache[377] ?? StringTable.DecodeString(377, 13306, 50);
		}

		public static string StringAt378()
		{
			return StringTable.Cache[378] ?? StringTable.DecodeString(378, 13356, 69);
		}

		/// <summary>
		/// StringAt379 steps by 14, from 13425 to 13439, the second argument of StringAt380.
		/// </summary>
		public static string StringAt379()
		{
			return StringTable.Cache[379] ?? StringTable.DecodeString(379, 13425, 14);
		}

		public static string StringAt380()
		{
			return StringTable.Cache[380] ?? StringTable.DecodeString(380, 13439, 28);
		}

		public static string StringAt381()
		{
			return StringTable.Cache[381] ?? StringTable.DecodeString(381, 13467, 23);
		}

		public static string StringAt382()
		{
			return StringTable.Cache[382] ?? StringTable.DecodeString(382, 13490, 20);
		}

		/// <summary>
		/// Slots 382 to 384 step by 20, 19 and 25, which carries the second argument from 13490
		/// through 13510 and 13529 to 13554 for StringAt385.
		/// </summary>
		public static string StringAt383()
		{
			return StringTable.Cache[383] ?? StringTable.DecodeString(383, 13510, 19);
		}

		public static string StringAt384()
		{
			return StringTable.Cache[384] ?? StringTable.DecodeString(384, 13529, 25);
		}

		public static string StringAt385()
		{
			return StringTable.Cache[385] ?? StringTable.DecodeString(385, 13554, 23);
		}

		public static string StringAt386()
		{
			return StringTable.Cache[386] ?? StringTable.DecodeString(386, 13577, 28);
		}

		public static string StringAt387()
		{
			return StringTable.Cache[387] ?? StringTable.DecodeString(387, 13605, 21);
		}

		public static string StringAt388()
		{
			return StringTable.Cache[388] ?? StringTable.DecodeString(388, 13626, 19);
		}

		public static string StringAt389()
		{
			return StringTable.Cache[389] ?? StringTable.DecodeString(389, 13645, 29);
		}

		public static string StringAt390()
		{
			return StringTable.Cache[390] ?? StringTable.DecodeString(390, 13674, 16);
		}

		public static string StringAt391()
		{
			return StringTable.Cache[391] ?? StringTable.DecodeString(391, 13690, 20);
		}

		public static string StringAt392()
		{
			return StringTable.Cache[392] ?? StringTable.DecodeString(392, 13710, 20);
		}

		public static string StringAt393()
		{
			return StringTable.Cache[393] ?? StringTable.DecodeString(393, 13730, 22);
		}

		/// <summary>
		/// StringAt394 and StringAt395 have third arguments 4 and 5, so their second arguments
		/// 13752 and 13756 are followed by 13761 for StringAt396.
		/// </summary>
		public static string StringAt394()
		{
			return StringTable.Cache[394] ?? StringTable.DecodeString(394, 13752, 4);
		}

		public static string StringAt395()
		{
			return StringTable.Cache[395] ?? StringTable.DecodeString(395, 13756, 5);
		}

		public static string StringAt396()
		{
			return StringTable.Cache[396] ?? StringTable.DecodeString(396, 13761, 22);
		}

		public static string StringAt397()
		{
			return StringTable.Cache[397] ?? StringTable.DecodeString(397, 13783, 4);
		}

		public static string StringAt398()
		{
			return StringTable.Cache[398] ?? StringTable.DecodeString(398, 13787, 7);
		}

		/// <summary>
		/// StringAt399 and StringAt400 chain as 13794 + 59 = 13853 and 13853 + 84 = 13937, the
		/// second argument of StringAt401.
		/// </summary>
		public static string StringAt399()
		{
			return StringTable.Cache[399] ?? StringTable.DecodeString(399, 13794, 59);
		}

		public static string StringAt400()
		{
			return StringTable.Cache[400] ?? StringTable.DecodeString(400, 13853, 84);
		}

		public static string StringAt401()
		{
			return StringTable.Cache[401] ?? StringTable.DecodeString(401, 13937, 23);
		}

		public static string StringAt402()
		{
			return StringTable.Cache[402] ?? StringTable.DecodeString(402, 13960, 20);
		}

		public static string StringAt403()
		{
			return StringTable.Cache[403] ?? StringTable.DecodeString(403, 13980, 4);
		}

		public static string StringAt404()
		{
			return StringTable.Cache[404] ?? StringTable.DecodeString(404, 13984, 23);
		}

		public static string StringAt405()
		{
			return StringTable.Cache[405] ?? StringTable.DecodeString(405, 14007, 8);
		}

		public static string StringAt406()
		{
			return StringTable.Cache[406] ?? StringTable.DecodeString(406, 14015, 26);
		}

		public static string StringAt407()
		{
			return StringTable.Cache[407] ?? StringTable.DecodeString(407, 14041, 47);
		}

		/// <summary>
		/// StringAt408 and StringAt409 share the third argument 40, so their second arguments are
		/// evenly spaced: 14088, 14128, and then 14168 for StringAt410.
		/// </summary>
		public static string StringAt408()
		{
			return StringTable.Cache[408] ?? StringTable.DecodeString(408, 14088, 40);
		}

		public static string StringAt409()
		{
			return StringTable.Cache[409] ?? StringTable.DecodeString(409, 14128, 40);
		}

		public static string StringAt410()
		{
			return StringTable.Cache[410] ?? StringTable.DecodeString(410, 14168, 46);
		}

		public static string StringAt411()
		{
			return StringTable.Cache[411] ?? StringTable.DecodeString(411, 14214, 26);
		}

		public static string StringAt412()
		{
			return StringTable.Cache[412] ?? StringTable.DecodeString(412, 14240, 24);
		}

		public static string StringAt413()
		{
			return StringTable.Cache[413] ?? StringTable.DecodeString(413, 14264, 45);
		}

		public static string StringAt414()
		{
			return StringTable.Cache[414] ?? StringTable.DecodeString(414, 14309, 24);
		}

		public static string StringAt415()
		{
			return StringTable.Cache[415] ?? StringTable.DecodeString(415, 14333, 24);
		}

		public static string StringAt416()
		{
			return StringTable.Cache[416] ?? StringTable.DecodeString(416, 14357, 49);
		}

		public static string StringAt417()
		{
			return StringTable.Cache[417] ?? StringTable.DecodeString(417, 14406, 46);
		}

		/// <summary>
		/// StringAt418 steps by 70, and 14452 + 70 = 14522 is the second argument of StringAt419.
		/// </summary>
		public static string StringAt418()
		{
			return StringTable.Cache[418] ?? StringTable.DecodeString(418, 14452, 70);
		}

		public static string StringAt419()
		{
			return StringTable.Cache[419] ?? StringTable.DecodeString(419, 14522, 24);
		}

		public static string StringAt420()
		{
			return StringTable.Cache[420] ?? StringTable.DecodeString(420, 14546, 15);
		}

		public static string StringAt421()
		{
			return StringTable.Cache[421] ?? StringTable.DecodeString(421, 14561, 14);
		}

		/// <summary>
		/// Slots 422 to 424 take large steps in a row, 63, 75 and 69, which carry the second
		/// argument from 14575 through 14638 and 14713 to 14782.
		/// </summary>
		public static string StringAt422()
		{
			return StringTable.Cache[422] ?? StringTable.DecodeString(422, 14575, 63);
		}

		public static string StringAt423()
		{
			return StringTable.Cache[423] ?? StringTable.DecodeString(423, 14638, 75);
		}

		public static string StringAt424()
		{
			return StringTable.Cache[424] ?? StringTable.DecodeString(424, 14713, 69);
		}

		public static string StringAt425()
		{
			return StringTable.Cache[425] ?? StringTable.DecodeString(425, 14782, 25);
		}

		public static string StringAt426()
		{
			return StringTable.Cache[426] ?? StringTable.DecodeString(426, 14807, 34);
		}

		public static string StringAt427()
		{
			return StringTable.Cache[427] ?? StringTable.DecodeString(427, 14841, 13);
		}

		public static string StringAt428()
		{
			return StringTable.Cache[428] ?? StringTable.DecodeString(428, 14854, 20);
		}

		public static string StringAt429()
		{
			return StringTable.Cache[429] ?? StringTable.DecodeString(429, 14874, 11);
		}

		public static string StringAt430()
		{
			return StringTable.Cache[430] ?? StringTable.DecodeString(430, 14885, 14);
		}

		public static string StringAt431()
		{
			return StringTable.Cache[431] ?? StringTable.DecodeString(431, 14899, 21);
		}

		/// <summary>
		/// StringAt432 steps by 8, and 14920 + 8 = 14928 is used by StringAt433.
		/// </summary>
		public static string StringAt432()
		{
			return StringTable.Cache[432] ?? StringTable.DecodeString(432, 14920, 8);
		}

		public static string StringAt433()
		{
			return StringTable.Cache[433] ?? StringTable.DecodeString(433, 14928, 37);
		}

		public static string StringAt434()
		{
			return StringTable.Cache[434] ?? StringTable.DecodeString(434, 14965, 28);
		}

		public static string StringAt435()
		{
			return StringTable.Cache[435] ?? StringTable.DecodeString(435, 14993, 41);
		}

		public static string StringAt436()
		{
			return StringTable.Cache[436] ?? StringTable.DecodeString(436, 15034, 28);
		}

		public static string StringAt437()
		{
			return StringTable.Cache[437] ?? StringTable.DecodeString(437, 15062, 20);
		}

		public static string StringAt438()
		{
			return StringTable.Cache[438] ?? StringTable.DecodeString(438, 15082, 58);
		}

		public static string StringAt439()
		{
			return StringTable.Cache[439] ?? StringTable.DecodeString(439, 15140, 60);
		}

		public static string StringAt440()
		{
			return StringTable.Cache[440] ?? StringTable.DecodeString(440, 15200, 56);
		}

		/// <summary>
		/// StringAt441 ends its step at 15256 + 29 = 15285, where a run of very short steps begins.
		/// </summary>
		public static string StringAt441()
		{
			return StringTable.Cache[441] ?? StringTable.DecodeString(441, 15256, 29);
		}

		/// <summary>
		/// StringAt442 and StringAt443 each have third argument 1, so their second arguments differ
		/// by exactly one: 15285, then 15286, then 15287 for StringAt444.
		/// </summary>
		public static string StringAt442()
		{
			return StringTable.Cache[442] ?? StringTable.DecodeString(442, 15285, 1);
		}

		public static string StringAt443()
		{
			return StringTable.Cache[443] ?? StringTable.DecodeString(443, 15286, 1);
		}

		/// <summary>
		/// StringAt444 steps by 9 to 15296, and StringAt445, again with third argument 1, moves the
		/// chain to 15297 for StringAt446.
		/// </summary>
		public static string StringAt444()
		{
			return StringTable.Cache[444] ?? StringTable.DecodeString(444, 15287, 9);
		}

		public static string StringAt445()
		{
			return StringTable.Cache[445] ?? StringTable.DecodeString(445, 15296, 1);
		}

		public static string StringAt446()
		{
			return StringTable.Cache[446] ?? StringTable.DecodeString(446, 15297, 12);
		}

		/// <summary>
		/// StringAt447 takes a step of 306, far wider than its neighbours, and 15309 + 306 = 15615
		/// is the second argument of StringAt448.
		/// </summary>
		public static string StringAt447()
		{
			return StringTable.Cache[447] ?? StringTable.DecodeString(447, 15309, 306);
		}

		public static string StringAt448()
		{
			return StringTable.Cache[448] ?? StringTable.DecodeString(448, 15615, 5);
		}

		public static string StringAt449()
		{
			return StringTable.Cache[449] ?? StringTable.DecodeString(449, 15620, 5);
		}

		public static string StringAt450()
		{
			return StringTable.Cache[450] ?? StringTable.DecodeString(450, 15625, 66);
		}

		/// <summary>
		/// StringAt451 has the largest third argument of all these accessors, 469, and 15691 + 469
		/// = 16160 is the second argument of StringAt452.
		/// </summary>
		public static string StringAt451()
		{
			return StringTable.Cache[451] ?? StringTable.DecodeString(451, 15691, 469);
		}

		public static string StringAt452()
		{
			return StringTable.Cache[452] ?? StringTable.DecodeString(452, 16160, 51);
		}

		public static string StringAt453()
		{
			return StringTable.Cache[453] ?? StringTable.DecodeString(453, 16211, 39);
		}

		public static string StringAt454()
		{
			return StringTable.Cache[454] ?? StringTable.DecodeString(454, 16250, 74);
		}

		public static string StringAt455()
		{
			return StringTable.Cache[455] ?? StringTable.DecodeString(455, 16324, 17);
		}

		public static string StringAt456()
		{
			return StringTable.Cache[456] ?? StringTable.DecodeString(456, 16341, 35);
		}

		public static string StringAt457()
		{
			return StringTable.Cache[457] ?? StringTable.DecodeString(457, 16376, 7);
		}

		/// <summary>
		/// StringAt458 steps by 10, from 16383 to 16393, the second argument of StringAt459.
		/// </summary>
		public static string StringAt458()
		{
			return StringTable.Cache[458] ?? StringTable.DecodeString(458, 16383, 10);
		}

		public static string StringAt459()
		{
			return StringTable.Cache[459] ?? StringTable.DecodeString(459, 16393, 14);
		}

		public static string StringAt460()
		{
			return StringTable.Cache[460] ?? StringTable.DecodeString(460, 16407, 6);
		}

		public static string StringAt461()
		{
			return StringTable.Cache[461] ?? StringTable.DecodeString(461, 16413, 8);
		}

		public static string StringAt462()
		{
			return StringTable.Cache[462] ?? StringTable.DecodeString(462, 16421, 10);
		}

		public static string StringAt463()
		{
			return StringTable.Cache[463] ?? StringTable.DecodeString(463, 16431, 20);
		}

		public static string StringAt464()
		{
			return StringTable.Cache[464] ?? StringTable.DecodeString(464, 16451, 72);
		}

		public static string StringAt465()
		{
			return StringTable.Cache[465] ?? StringTable.DecodeString(465, 16523, 13);
		}

		public static string StringAt466()
		{
			return StringTable.Cache[466] ?? StringTable.DecodeString(466, 16536, 46);
		}

		public static string StringAt467()
		{
			return StringTable.Cache[467] ?? StringTable.DecodeString(467, 16582, 19);
		}

		public static string StringAt468()
		{
			return StringTable.Cache[468] ?? StringTable.DecodeString(468, 16601, 64);
		}

		public static string StringAt469()
		{
			return StringTable.Cache[469] ?? StringTable.DecodeString(469, 16665, 13);
		}

		public static string StringAt470()
		{
			return StringTable.Cache[470] ?? StringTable.DecodeString(470, 16678, 35);
		}

		public static string StringAt471()
		{
			return StringTable.Cache[471] ?? StringTable.DecodeString(471, 16713, 22);
		}

		/// <summary>
		/// From StringAt472 to StringAt478, every other entry has third argument 36, alternating
		/// with 18, 22 and 17, so the second arguments run 16735, 16771, 16789, 16825, 16847,
		/// 16883, 16900, and 16936 for StringAt479.
		/// </summary>
		public static string StringAt472()
		{
			return StringTable.Cache[472] ?? StringTable.DecodeString(472, 16735, 36);
		}

		/// <summary>
		/// The numbers reach DecodeString unchanged, and no accessor checks them against each other
		/// or against Cache, so only the edits to these lines keep the chain consistent.
		/// </summary>
		public static string StringAt473()
		{
			return StringTable.Cache[473] ?? StringTable.DecodeString(473, 16771, 18);
		}

		public static string StringAt474()
		{
			return StringTable.Cache[474] ?? StringTable.DecodeString(474, 16789, 36);
		}

		public static string StringAt475()
		{
			return StringTable.Cache[475] ?? StringTable.DecodeString(475, 16825, 22);
		}

		public static string StringAt476()
		{
			return StringTable.Cache[476] ?? StringTable.DecodeString(476, 16847, 36);
		}

		public static string StringAt477()
		{
			return StringTable.Cache[477] ?? StringTable.DecodeString(477, 16883, 17);
		}

		public static string StringAt478()
		{
			return StringTable.Cache[478] ?? StringTable.DecodeString(478, 16900, 36);
		}

		public static string StringAt479()
		{
			return StringTable.Cache[479] ?? StringTable.DecodeString(479, 16936, 62);
		}

		/// <summary>
		/// StringAt480 steps by 2, and 16998 + 2 = 17000 is the second argument of StringAt481.
		/// </summary>
		public static string StringAt480()
		{
			return StringTable.Cache[480] ?? StringTable.DecodeString(480, 16998, 2);
		}

		public static string StringAt481()
		{
			return StringTable.Cache[481] ?? StringTable.DecodeString(481, 17000, 50);
		}

		public static string StringAt482()
		{
			return StringTable.Cache[482] ?? StringTable.DecodeString(482, 17050, 34);
		}

		public static string StringAt483()
		{
			return StringTable.Cache[483] ?? StringTable.DecodeString(483, 17084, 67);
		}

		public static string StringAt484()
		{
			return StringTable.Cache[484] ?? StringTable.DecodeString(484, 17151, 30);
		}

		public static string StringAt485()
		{
			return StringTable.Cache[485] ?? StringTable.DecodeString(485, 17181, 34);
		}

		/// <summary>
		/// StringAt486 steps by 87, from 17215 to 17302 for StringAt487.
		/// </summary>
		public static string StringAt486()
		{
			return StringTable.Cache[486] ?? StringTable.DecodeString(486, 17215, 87);
		}

		public static string StringAt487()
		{
			return StringTable.Cache[487] ?? StringTable.DecodeString(487, 17302, 53);
		}

		public static string StringAt488()
		{
			return StringTable.Cache[488] ?? StringTable.DecodeString(488, 17355, 46);
		}

		public static string StringAt489()
		{
			return StringTable.Cache[489] ?? StringTable.DecodeString(489, 17401, 15);
		}

		public static string StringAt490()
		{
			return StringTable.Cache[490] ?? StringTable.DecodeString(490, 17416, 9);
		}

		public static string StringAt491()
		{
			return StringTable.Cache[491] ?? StringTable.DecodeString(491, 17425, 55);
		}

		public static string StringAt492()
		{
			return StringTable.Cache[492] ?? StringTable.DecodeString(492, 17480, 71);
		}

		public static string StringAt493()
		{
			return StringTable.Cache[493] ?? StringTable.DecodeString(493, 17551, 86);
		}

		public static string StringAt494()
		{
			return StringTable.Cache[494] ?? StringTable.DecodeString(494, 17637, 32);
		}

		public static string StringAt495()
		{
			return StringTable.Cache[495] ?? StringTable.DecodeString(495, 17669, 35);
		}

		public static string StringAt496()
		{
			return StringTable.Cache[496] ?? StringTable.DecodeString(496, 17704, 35);
		}

		public static string StringAt497()
		{
			return StringTable.Cache[497] ?? StringTable.DecodeString(497, 17739, 28);
		}

		public static string StringAt498()
		{
			return StringTable.Cache[498] ?? StringTable.DecodeString(498, 17767, 28);
		}

		public static string StringAt499()
		{
			return StringTable.Cache[499] ?? StringTable.DecodeString(499, 17795, 34);
		}

		/// <summary>
		/// StringAt500 steps by 38, from 17829 to 17867 for StringAt501.
		/// </summary>
		public static string StringAt500()
		{
			return StringTable.Cache[500] ?? StringTable.DecodeString(500, 17829, 38);
		}

		public static string StringAt501()
		{
			return StringTable.Cache[501] ?? StringTable.DecodeString(501, 17867, 15);
		}

		public static string StringAt502()
		{
			return StringTable.Cache[502] ?? StringTable.DecodeString(502, 17882, 28);
		}

		public static string StringAt503()
		{
			return StringTable.Cache[503] ?? StringTable.DecodeString(503, 17910, 22);
		}

		public static string StringAt504()
		{
			return StringTable.Cache[504] ?? StringTable.DecodeString(504, 17932, 15);
		}

		public static string StringAt505()
		{
			return StringTable.Cache[505] ?? StringTable.DecodeString(505, 17947, 29);
		}

		public static string StringAt506()
		{
			return StringTable.Cache[506] ?? StringTable.DecodeString(506, 17976, 16);
		}

		public static string StringAt507()
		{
			return StringTable.Cache[507] ?? StringTable.DecodeString(507, 17992, 10);
		}

		public static string StringAt508()
		{
			return StringTable.Cache[508] ?? StringTable.DecodeString(508, 18002, 23);
		}

		public static string StringAt509()
		{
			return StringTable.Cache[509] ?? StringTable.DecodeString(509, 18025, 17);
		}

		public static string StringAt510()
		{
			return StringTable.Cache[510] ?? StringTable.DecodeString(510, 18042, 18);
		}

		public static string StringAt511()
		{
			return StringTable.Cache[511] ?? StringTable.DecodeString(511, 18060, 20);
		}

		public static string StringAt512()
		{
			return StringTable.Cache[512] ?? StringTable.DecodeString(512, 18080, 18);
		}

		public static string StringAt513()
		{
			return StringTable.Cache[513] ?? StringTable.DecodeString(513, 18098, 43);
		}

		public static string StringAt514()
		{
			return StringTable.Cache[514] ?? StringTable.DecodeString(514, 18141, 75);
		}

		/// <summary>
		/// StringAt515 steps by 93, from 18216 to 18309 for StringAt516.
		/// </summary>
		public static string StringAt515()
		{
			return StringTable.Cache[515] ?? StringTable.DecodeString(515, 18216, 93);
		}

		public static string StringAt516()
		{
			return StringTable.Cache[516] ?? StringTable.DecodeString(516, 18309, 22);
		}

		public static string StringAt517()
		{
			return StringTable.Cache[517] ?? StringTable.DecodeString(517, 18331, 5);
		}

		public static string StringAt518()
		{
			return StringTable.Cache[518] ?? StringTable.DecodeString(518, 18336, 23);
		}

		public static string StringAt519()
		{
			return StringTable.Cache[519] ?? StringTable.DecodeString(519, 18359, 24);
		}

		public static string StringAt520()
		{
			return StringTable.Cache[520] ?? StringTable.DecodeString(520, 18383, 16);
		}

		public static string StringAt521()
		{
			return StringTable.Cache[521] ?? StringTable.DecodeString(521, 18399, 40);
		}

		public static string StringAt522()
		{
			return StringTable.Cache[522] ?? StringTable.DecodeString(522, 18439, 12);
		}

		public static string StringAt523()
		{
			return StringTable.Cache[523] ?? StringTable.DecodeString(523, 18451, 14);
		}

		public static string StringAt524()
		{
			return StringTable.Cache[524] ?? StringTable.DecodeString(524, 18465, 19);
		}

		public static string StringAt525()
		{
			return StringTable.Cache[525] ?? StringTable.DecodeString(525, 18484, 18);
		}

		public static string StringAt526()
		{
			return StringTable.Cache[526] ?? StringTable.DecodeString(526, 18502, 14);
		}

		/// <summary>
		/// StringAt527, StringAt528 and StringAt529 all use third argument 14, which gives evenly
		/// spaced second arguments 18516, 18530 and 18544, and 18558 for StringAt530.
		/// </summary>
		public static string StringAt527()
		{
			return StringTable.Cache[527] ?? StringTable.DecodeString(527, 18516, 14);
		}

		public static string StringAt528()
		{
			return StringTable.Cache[528] ?? StringTable.DecodeString(528, 18530, 14);
		}

		public static string StringAt529()
		{
			return StringTable.Cache[529] ?? StringTable.DecodeString(529, 18544, 14);
		}

		public static string StringAt530()
		{
			return StringTable.Cache[530] ?? StringTable.DecodeString(530, 18558, 15);
		}

		public static string StringAt531()
		{
			return StringTable.Cache[531] ?? StringTable.DecodeString(531, 18573, 15);
		}

		public static string StringAt532()
		{
			return StringTable.Cache[532] ?? StringTable.DecodeString(532, 18588, 17);
		}

		public static string StringAt533()
		{
			return StringTable.Cache[533] ?? StringTable.DecodeString(533, 18605, 16);
		}

		public static string StringAt534()
		{
			return StringTable.Cache[534] ?? StringTable.DecodeString(534, 18621, 13);
		}

		public static string StringAt535()
		{
			return StringTable.Cache[535] ?? StringTable.DecodeString(535, 18634, 18);
		}

		public static string StringAt536()
		{
			return StringTable.Cache[536] ?? StringTable.DecodeString(536, 18652, 27);
		}

		public static string StringAt537()
		{
			return StringTable.Cache[537] ?? StringTable.DecodeString(537, 18679, 24);
		}

		public static string StringAt538()
		{
			return StringTable.Cache[538] ?? StringTable.DecodeString(538, 18703, 22);
		}

		public static string StringAt539()
		{
			return StringTable.Cache[539] ?? StringTable.DecodeString(539, 18725, 27);
		}

		public static string StringAt540()
		{
			return StringTable.Cache[540] ?? StringTable.DecodeString(540, 18752, 28);
		}

		public static string StringAt541()
		{
			return StringTable.Cache[541] ?? StringTable.DecodeString(541, 18780, 23);
		}

		public static string StringAt542()
		{
			return StringTable.Cache[542] ?? StringTable.DecodeString(542, 18803, 28);
		}

		public static string StringAt543()
		{
			return StringTable.Cache[543] ?? StringTable.DecodeString(543, 18831, 19);
		}

		public static string StringAt544()
		{
			return StringTable.Cache[544] ?? StringTable.DecodeString(544, 18850, 28);
		}

		public static string StringAt545()
		{
			return StringTable.Cache[545] ?? StringTable.DecodeString(545, 18878, 24);
		}

		public static string StringAt546()
		{
			return StringTable.Cache[546] ?? StringTable.DecodeString(546, 18902, 25);
		}

		/// <summary>
		/// StringAt547 takes a step of 2, from 18927 to 18929 for StringAt548.
		/// </summary>
		public static string StringAt547()
		{
			return StringTable.Cache[547] ?? StringTable.DecodeString(547, 18927, 2);
		}

		public static string StringAt548()
		{
			return StringTable.Cache[548] ?? StringTable.DecodeString(548, 18929, 29);
		}

		public static string StringAt549()
		{
			return StringTable.Cache[549] ?? StringTable.DecodeString(549, 18958, 32);
		}

		public static string StringAt550()
		{
			return StringTable.Cache[550] ?? StringTable.DecodeString(550, 18990, 15);
		}

		public static string StringAt551()
		{
			return StringTable.Cache[551] ?? StringTable.DecodeString(551, 19005, 22);
		}

		public static string StringAt552()
		{
			return StringTable.Cache[552] ?? StringTable.DecodeString(552, 19027, 4);
		}

		/// <summary>
		/// StringAt552 steps by 4 from 19027 to 19031, and StringAt553 then steps by 33 to 19064
		/// for StringAt554.
		/// </summary>
		public static string StringAt553()
		{
			return StringTable.Cache[553] ?? StringTable.DecodeString(553, 19031, 33);
		}

		public static string StringAt554()
		{
			return StringTable.Cache[554] ?? StringTable.DecodeString(554, 19064, 8);
		}

		public static string StringAt555()
		{
			return StringTable.Cache[555] ?? StringTable.DecodeString(555, 19072, 12);
		}

		public static string StringAt556()
		{
			return StringTable.Cache[556] ?? StringTable.DecodeString(556, 19084, 7);
		}

		public static string StringAt557()
		{
			return StringTable.Cache[557] ?? StringTable.DecodeString(557, 19091, 4);
		}

		public static string StringAt558()
		{
			return StringTable.Cache[558] ?? StringTable.DecodeString(558, 19095, 28);
		}

		public static string StringAt559()
		{
			return StringTable.Cache[559] ?? StringTable.DecodeString(559, 19123, 34);
		}

		/// <summary>
		/// StringAt560 and StringAt561 each step by 2: 19157, then 19159, then 19161 for
		/// StringAt562.
		/// </summary>
		public static string StringAt560()
		{
			return StringTable.Cache[560] ?? StringTable.DecodeString(560, 19157, 2);
		}

		public static string StringAt561()
		{
			return StringTable.Cache[561] ?? StringTable.DecodeString(561, 19159, 2);
		}

		public static string StringAt562()
		{
			return StringTable.Cache[562] ?? StringTable.DecodeString(562, 19161, 6);
		}

		public static string StringAt563()
		{
			return StringTable.Cache[563] ?? StringTable.DecodeString(563, 19167, 11);
		}

		public static string StringAt564()
		{
			return StringTable.Cache[564] ?? StringTable.DecodeString(564, 19178, 10);
		}

		/// <summary>
		/// Slots 565 to 568 all take third argument 6, so their second arguments climb six at a
		/// time: 19188, 19194, 19200, 19206, and 19212 for StringAt569.
		/// </summary>
		public static string StringAt565()
		{
			return StringTable.Cache[565] ?? StringTable.DecodeString(565, 19188, 6);
		}

		public static string StringAt566()
		{
			return StringTable.Cache[566] ?? StringTable.DecodeString(566, 19194, 6);
		}

		public static string StringAt567()
		{
			return StringTable.Cache[567] ?? StringTable.DecodeString(567, 19200, 6);
		}

		public static string StringAt568()
		{
			return StringTable.Cache[568] ?? StringTable.DecodeString(568, 19206, 6);
		}

		public static string StringAt569()
		{
			return StringTable.Cache[569] ?? StringTable.DecodeString(569, 19212, 7);
		}

		public static string StringAt570()
		{
			return StringTable.Cache[570] ?? StringTable.DecodeString(570, 19219, 7);
		}

		public static string StringAt571()
		{
			return StringTable.Cache[571] ?? StringTable.DecodeString(571, 19226, 9);
		}

		public static string StringAt572()
		{
			return StringTable.Cache[572] ?? StringTable.DecodeString(572, 19235, 8);
		}

		public static string StringAt573()
		{
			return StringTable.Cache[573] ?? StringTable.DecodeString(573, 19243, 5);
		}

		public static string StringAt574()
		{
			return StringTable.Cache[574] ?? StringTable.DecodeString(574, 19248, 10);
		}

		public static string StringAt575()
		{
			return StringTable.Cache[575] ?? StringTable.DecodeString(575, 19258, 13);
		}

		public static string StringAt576()
		{
			return StringTable.Cache[576] ?? StringTable.DecodeString(576, 19271, 10);
		}

		public static string StringAt577()
		{
			return StringTable.Cache[577] ?? StringTable.DecodeString(577, 19281, 8);
		}

		public static string StringAt578()
		{
			return StringTable.Cache[578] ?? StringTable.DecodeString(578, 19289, 13);
		}

		/// <summary>
		/// StringAt579 steps by 14, from 19302 to 19316 for StringAt580.
		/// </summary>
		public static string StringAt579()
		{
			return StringTable.Cache[579] ?? StringTable.DecodeString(579, 19302, 14);
		}

		public static string StringAt580()
		{
			return StringTable.Cache[580] ?? StringTable.DecodeString(580, 19316, 9);
		}

		public static string StringAt581()
		{
			return StringTable.Cache[581] ?? StringTable.DecodeString(581, 19325, 14);
		}

		public static string StringAt582()
		{
			return StringTable.Cache[582] ?? StringTable.DecodeString(582, 19339, 5);
		}

		public static string StringAt583()
		{
			return StringTable.Cache[583] ?? StringTable.DecodeString(583, 19344, 14);
		}

		public static string StringAt584()
		{
			return StringTable.Cache[584] ?? StringTable.DecodeString(584, 19358, 10);
		}

		public static string StringAt585()
		{
			return StringTable.Cache[585] ?? StringTable.DecodeString(585, 19368, 15);
		}

		public static string StringAt586()
		{
			return StringTable.Cache[586] ?? StringTable.DecodeString(586, 19383, 15);
		}

		public static string StringAt587()
		{
			return StringTable.Cache[587] ?? StringTable.DecodeString(587, 19398, 18);
		}

		/// <summary>
		/// StringAt588 and StringAt589 step by 3 and then 2, from 19416 to 19419 and then to 19421
		/// for StringAt590.
		/// </summary>
		public static string StringAt588()
		{
			return StringTable.Cache[588] ?? StringTable.DecodeString(588, 19416, 3);
		}

		public static string StringAt589()
		{
			return StringTable.Cache[589] ?? StringTable.DecodeString(589, 19419, 2);
		}

		public static string StringAt590()
		{
			return StringTable.Cache[590] ?? StringTable.DecodeString(590, 19421, 33);
		}

		/// <summary>
		/// Changing one third argument, such as the 16 here, without moving every later second
		/// argument by the same amount would leave a gap or an overlap between neighbouring
		/// entries.
		/// </summary>
		public static string StringAt591()
		{
			return StringTable.Cache[591] ?? StringTable.DecodeString(591, 19454, 16);
		}

		public static string StringAt592()
		{
			return StringTable.Cache[592] ?? StringTable.DecodeString(592, 19470, 32);
		}

		public static string StringAt593()
		{
			return StringTable.Cache[593] ?? StringTable.DecodeString(593, 19502, 26);
		}

		public static string StringAt594()
		{
			return StringTable.Cache[594] ?? StringTable.DecodeString(594, 19528, 7);
		}

		public static string StringAt595()
		{
			return StringTable.Cache[595] ?? StringTable.DecodeString(595, 19535, 42);
		}

		public static string StringAt596()
		{
			return StringTable.Cache[596] ?? StringTable.DecodeString(596, 19577, 16);
		}

		public static string StringAt597()
		{
			return StringTable.Cache[597] ?? StringTable.DecodeString(597, 19593, 9);
		}

		public static string StringAt598()
		{
			return StringTable.Cache[598] ?? StringTable.DecodeString(598, 19602, 12);
		}

		public static string StringAt599()
		{
			return StringTable.Cache[599] ?? StringTable.DecodeString(599, 19614, 29);
		}

		/// <summary>
		/// StringAt600 steps by 21, and 19643 + 21 = 19664 is the second argument of StringAt601.
		/// </summary>
		public static string StringAt600()
		{
			return StringTable.Cache[600] ?? StringTable.DecodeString(600, 19643, 21);
		}

		public static string StringAt601()
		{
			return StringTable.Cache[601] ?? StringTable.DecodeString(601, 19664, 4);
		}

		/// <summary>
		/// StringAt602 and StringAt603 both step by 2: 19668, then 19670, then 19672 for
		/// StringAt604.
		/// </summary>
		public static string StringAt602()
		{
			return StringTable.Cache[602] ?? StringTable.DecodeString(602, 19668, 2);
		}

		public static string StringAt603()
		{
			return StringTable.Cache[603] ?? StringTable.DecodeString(603, 19670, 2);
		}

		public static string StringAt604()
		{
			return StringTable.Cache[604] ?? StringTable.DecodeString(604, 19672, 12);
		}

		public static string StringAt605()
		{
			return StringTable.Cache[605] ?? StringTable.DecodeString(605, 19684, 10);
		}

		public static string StringAt606()
		{
			return StringTable.Cache[606] ?? StringTable.DecodeString(606, 19694, 43);
		}

		public static string StringAt607()
		{
			return StringTable.Cache[607] ?? StringTable.DecodeString(607, 19737, 12);
		}

		public static string StringAt608()
		{
			return StringTable.Cache[608] ?? StringTable.DecodeString(608, 19749, 78);
		}

		public static string StringAt609()
		{
			return StringTable.Cache[609] ?? StringTable.DecodeString(609, 19827, 22);
		}

		public static string StringAt610()
		{
			return StringTable.Cache[610] ?? StringTable.DecodeString(610, 19849, 65);
		}

		public static string StringAt611()
		{
			return StringTable.Cache[611] ?? StringTable.DecodeString(611, 19914, 69);
		}

		/// <summary>
		/// StringAt612 steps by 87 from 19983 to 20070, and StringAt614 later steps by 95 from
		/// 20144 to 20239.
		/// </summary>
		public static string StringAt612()
		{
			return StringTable.Cache[612] ?? StringTable.DecodeString(612, 19983, 87);
		}

		public static string StringAt613()
		{
			return StringTable.Cache[613] ?? StringTable.DecodeString(613, 20070, 74);
		}

		public static string StringAt614()
		{
			return StringTable.Cache[614] ?? StringTable.DecodeString(614, 20144, 95);
		}

		public static string StringAt615()
		{
			return StringTable.Cache[615] ?? StringTable.DecodeString(615, 20239, 28);
		}

		public static string StringAt616()
		{
			return StringTable.Cache[616] ?? StringTable.DecodeString(616, 20267, 66);
		}

		public static string StringAt617()
		{
			return StringTable.Cache[617] ?? StringTable.DecodeString(617, 20333, 38);
		}

		public static string StringAt618()
		{
			return StringTable.Cache[618] ?? StringTable.DecodeString(618, 20371, 78);
		}

		public static string StringAt619()
		{
			return StringTable.Cache[619] ?? StringTable.DecodeString(619, 20449, 82);
		}

		public static string StringAt620()
		{
			return StringTable.Cache[620] ?? StringTable.DecodeString(620, 20531, 61);
		}

		public static string StringAt621()
		{
			return StringTable.Cache[621] ?? StringTable.DecodeString(621, 20592, 18);
		}

		public static string StringAt622()
		{
			return StringTable.Cache[622] ?? StringTable.DecodeString(622, 20610, 35);
		}

		public static string StringAt623()
		{
			return StringTable.Cache[623] ?? StringTable.DecodeString(623, 20645, 82);
		}

		public static string StringAt624()
		{
			return StringTable.Cache[624] ?? StringTable.DecodeString(624, 20727, 11);
		}

		/// <summary>
		/// StringAt625 steps by 109, and 20738 + 109 = 20847 is the second argument of StringAt626.
		/// </summary>
		public static string StringAt625()
		{
			return StringTable.Cache[625] ?? StringTable.DecodeString(625, 20738, 109);
		}

		public static string StringAt626()
		{
			return StringTable.Cache[626] ?? StringTable.DecodeString(626, 20847, 24);
		}

		public static string StringAt627()
		{
			return StringTable.Cache[627] ?? StringTable.DecodeString(627, 20871, 73);
		}

		public static string StringAt628()
		{
			return StringTable.Cache[628] ?? StringTable.DecodeString(628, 20944, 47);
		}

		public static string StringAt629()
		{
			return StringTable.Cache[629] ?? StringTable.DecodeString(629, 20991, 16);
		}

		public static string StringAt630()
		{
			return StringTable.Cache[630] ?? StringTable.DecodeString(630, 21007, 29);
		}

		public static string StringAt631()
		{
			return StringTable.Cache[631] ?? StringTable.DecodeString(631, 21036, 77);
		}

		public static string StringAt632()
		{
			return StringTable.Cache[632] ?? StringTable.DecodeString(632, 21113, 61);
		}

		/// <summary>
		/// StringAt633 steps by 66 from 21174 to 21240, and StringAt634 then steps by 60 to 21300
		/// for StringAt635.
		/// </summary>
		public static string StringAt633()
		{
			return StringTable.Cache[633] ?? StringTable.DecodeString(633, 21174, 66);
		}

		public static string StringAt634()
		{
			return StringTable.Cache[634] ?? StringTable.DecodeString(634, 21240, 60);
		}

		public static string StringAt635()
		{
			return StringTable.Cache[635] ?? StringTable.DecodeString(635, 21300, 18);
		}

		public static string StringAt636()
		{
			return StringTable.Cache[636] ?? StringTable.DecodeString(636, 21318, 2);
		}

		public static string StringAt637()
		{
			return StringTable.Cache[637] ?? StringTable.DecodeString(637, 21320, 44);
		}

		public static string StringAt638()
		{
			return StringTable.Cache[638] ?? StringTable.DecodeString(638, 21364, 34);
		}

		public static string StringAt639()
		{
			return StringTable.Cache[639] ?? StringTable.DecodeString(639, 21398, 32);
		}

		public static string StringAt640()
		{
			return StringTable.Cache[640] ?? StringTable.DecodeString(640, 21430, 35);
		}

		public static string StringAt641()
		{
			return StringTable.Cache[641] ?? StringTable.DecodeString(641, 21465, 17);
		}

		/// <summary>
		/// StringAt642 has a third argument of 202, and 21482 + 202 = 21684 is the second argument
		/// of StringAt643.
		/// </summary>
		public static string StringAt642()
		{
			return StringTable.Cache[642] ?? StringTable.DecodeString(642, 21482, 202);
		}

		public static string StringAt643()
		{
			return StringTable.Cache[643] ?? StringTable.DecodeString(643, 21684, 7);
		}

		public static string StringAt644()
		{
			return StringTable.Cache[644] ?? StringTable.DecodeString(644, 21691, 2);
		}

		public static string StringAt645()
		{
			return StringTable.Cache[645] ?? StringTable.DecodeString(645, 21693, 49);
		}

		public static string StringAt646()
		{
			return StringTable.Cache[646] ?? StringTable.DecodeString(646, 21742, 53);
		}

		public static string StringAt647()
		{
			return StringTable.Cache[647] ?? StringTable.DecodeString(647, 21795, 39);
		}

		public static string StringAt648()
		{
			return StringTable.Cache[648] ?? StringTable.DecodeString(648, 21834, 44);
		}

		public static string StringAt649()
		{
			return StringTable.Cache[649] ?? StringTable.DecodeString(649, 21878, 21);
		}

		public static string StringAt650()
		{
			return StringTable.Cache[650] ?? StringTable.DecodeString(650, 21899, 47);
		}

		public static string StringAt651()
		{
			return StringTable.Cache[651] ?? StringTable.DecodeString(651, 21946, 62);
		}

		public static string StringAt652()
		{
			return StringTable.Cache[652] ?? StringTable.DecodeString(652, 22008, 70);
		}

		/// <summary>
		/// Slots 653 to 655 step by 17, 18 and 19, which carries the second argument through 22078,
		/// 22095 and 22113 to 22132.
		/// </summary>
		public static string StringAt653()
		{
			return StringTable.Cache[653] ?? StringTable.DecodeString(653, 22078, 17);
		}

		public static string StringAt654()
		{
			return StringTable.Cache[654] ?? StringTable.DecodeString(654, 22095, 18);
		}

		public static string StringAt655()
		{
			return StringTable.Cache[655] ?? StringTable.DecodeString(655, 22113, 19);
		}

		public static string StringAt656()
		{
			return StringTable.Cache[656] ?? StringTable.DecodeString(656, 22132, 70);
		}

		public static string StringAt657()
		{
			return StringTable.Cache[657] ?? StringTable.DecodeString(657, 22202, 22);
		}

		public static string StringAt658()
		{
			return StringTable.Cache[658] ?? StringTable.DecodeString(658, 22224, 13);
		}

		public static string StringAt659()
		{
			return StringTable.Cache[659] ?? StringTable.DecodeString(659, 22237, 14);
		}

		public static string StringAt660()
		{
			return StringTable.Cache[660] ?? StringTable.DecodeString(660, 22251, 13);
		}

		public static string StringAt661()
		{
			return StringTable.Cache[661] ?? StringTable.DecodeString(661, 22264, 18);
		}

		public static string StringAt662()
		{
			return StringTable.Cache[662] ?? StringTable.DecodeString(662, 22282, 14);
		}

		public static string StringAt663()
		{
			return StringTable.Cache[663] ?? StringTable.DecodeString(663, 22296, 24);
		}

		/// <summary>
		/// StringAt664, StringAt665 and StringAt666 share third argument 6: 22320, 22326, 22332,
		/// and then 22338 for StringAt667.
		/// </summary>
		public static string StringAt664()
		{
			return StringTable.Cache[664] ?? StringTable.DecodeString(664, 22320, 6);
		}

		public static string StringAt665()
		{
			return StringTable.Cache[665] ?? StringTable.DecodeString(665, 22326, 6);
		}

		public static string StringAt666()
		{
			return StringTable.Cache[666] ?? StringTable.DecodeString(666, 22332, 6);
		}

		public static string StringAt667()
		{
			return StringTable.Cache[667] ?? StringTable.DecodeString(667, 22338, 40);
		}

		public static string StringAt668()
		{
			return StringTable.Cache[668] ?? StringTable.DecodeString(668, 22378, 37);
		}

		public static string StringAt669()
		{
			return StringTable.Cache[669] ?? StringTable.DecodeString(669, 22415, 8);
		}

		/// <summary>
		/// StringAt670 steps by 200, and 22423 + 200 = 22623 is the second argument of StringAt671.
		/// </summary>
		public static string StringAt670()
		{
			return StringTable.Cache[670] ?? StringTable.DecodeString(670, 22423, 200);
		}

		public static string StringAt671()
		{
			return StringTable.Cache[671] ?? StringTable.DecodeString(671, 22623, 54);
		}

		public static string StringAt672()
		{
			return StringTable.Cache[672] ?? StringTable.DecodeString(672, 22677, 4);
		}

		public static string StringAt673()
		{
			return StringTable.Cache[673] ?? StringTable.DecodeString(673, 22681, 5);
		}

		public static string StringAt674()
		{
			return StringTable.Cache[674] ?? StringTable.DecodeString(674, 22686, 70);
		}

		public static string StringAt675()
		{
			return StringTable.Cache[675] ?? StringTable.DecodeString(675, 22756, 58);
		}

		public static string StringAt676()
		{
			return StringTable.Cache[676] ?? StringTable.DecodeString(676, 22814, 13);
		}

		public static string StringAt677()
		{
			return StringTable.Cache[677] ?? StringTable.DecodeString(677, 22827, 8);
		}

		public static string StringAt678()
		{
			return StringTable.Cache[678] ?? StringTable.DecodeString(678, 22835, 7);
		}

		public static string StringAt679()
		{
			return StringTable.Cache[679] ?? StringTable.DecodeString(679, 22842, 59);
		}

		public static string StringAt680()
		{
			return StringTable.Cache[680] ?? StringTable.DecodeString(680, 22901, 11);
		}

		/// <summary>
		/// StringAt681 steps by 10, from 22912 to 22922 for StringAt682.
		/// </summary>
		public static string StringAt681()
		{
			return StringTable.Cache[681] ?? StringTable.DecodeString(681, 22912, 10);
		}

		public static string StringAt682()
		{
			return StringTable.Cache[682] ?? StringTable.DecodeString(682, 22922, 26);
		}

		public static string StringAt683()
		{
			return StringTable.Cache[683] ?? StringTable.DecodeString(683, 22948, 58);
		}

		public static string StringAt684()
		{
			return StringTable.Cache[684] ?? StringTable.DecodeString(684, 23006, 65);
		}

		public static string StringAt685()
		{
			return StringTable.Cache[685] ?? StringTable.DecodeString(685, 23071, 7);
		}

		public static string StringAt686()
		{
			return StringTable.Cache[686] ?? StringTable.DecodeString(686, 23078, 57);
		}

		public static string StringAt687()
		{
			return StringTable.Cache[687] ?? StringTable.DecodeString(687, 23135, 63);
		}

		public static string StringAt688()
		{
			return StringTable.Cache[688] ?? StringTable.DecodeString(688, 23198, 8);
		}

		/// <summary>
		/// StringAt689 to StringAt691 each step by 4: 23206, 23210, 23214, and 23218 for
		/// StringAt692.
		/// </summary>
		public static string StringAt689()
		{
			return StringTable.Cache[689] ?? StringTable.DecodeString(689, 23206, 4);
		}

		public static string StringAt690()
		{
			return StringTable.Cache[690] ?? StringTable.DecodeString(690, 23210, 4);
		}

		public static string StringAt691()
		{
			return StringTable.Cache[691] ?? StringTable.DecodeString(691, 23214, 4);
		}

		public static string StringAt692()
		{
			return StringTable.Cache[692] ?? StringTable.DecodeString(692, 23218, 71);
		}

		public static string StringAt693()
		{
			return StringTable.Cache[693] ?? StringTable.DecodeString(693, 23289, 78);
		}

		public static string StringAt694()
		{
			return StringTable.Cache[694] ?? StringTable.DecodeString(694, 23367, 82);
		}

		/// <summary>
		/// StringAt695 steps by 83, from 23449 to 23532 for StringAt696.
		/// </summary>
		public static string StringAt695()
		{
			return StringTable.Cache[695] ?? StringTable.DecodeString(695, 23449, 83);
		}

		public static string StringAt696()
		{
			return StringTable.Cache[696] ?? StringTable.DecodeString(696, 23532, 58);
		}

		public static string StringAt697()
		{
			return StringTable.Cache[697] ?? StringTable.DecodeString(697, 23590, 12);
		}

		public static string StringAt698()
		{
			return StringTable.Cache[698] ?? StringTable.DecodeString(698, 23602, 41);
		}

		/// <summary>
		/// StringAt699 steps by 26, and 23643 + 26 = 23669 is the second argument of StringAt700.
		/// </summary>
		public static string StringAt699()
		{
			return StringTable.Cache[699] ?? StringTable.DecodeString(699, 23643, 26);
		}

		public static string StringAt700()
		{
			return StringTable.Cache[700] ?? StringTable.DecodeString(700, 23669, 14);
		}

		public static string StringAt701()
		{
			return StringTable.Cache[701] ?? StringTable.DecodeString(701, 23683, 15);
		}

		public static string StringAt702()
		{
			return StringTable.Cache[702] ?? StringTable.DecodeString(702, 23698, 11);
		}

		public static string StringAt703()
		{
			return StringTable.Cache[703] ?? StringTable.DecodeString(703, 23709, 26);
		}

		/// <summary>
		/// StringAt704 to StringAt706 share third argument 27: 23735, 23762, 23789, and then 23816
		/// for StringAt707.
		/// </summary>
		public static string StringAt704()
		{
			return StringTable.Cache[704] ?? StringTable.DecodeString(704, 23735, 27);
		}

		public static string StringAt705()
		{
			return StringTable.Cache[705] ?? StringTable.DecodeString(705, 23762, 27);
		}

		public static string StringAt706()
		{
			return StringTable.Cache[706] ?? StringTable.DecodeString(706, 23789, 27);
		}

		public static string StringAt707()
		{
			return StringTable.Cache[707] ?? StringTable.DecodeString(707, 23816, 6);
		}

		/// <summary>
		/// StringAt708 is the highest slot here; its step, 23822 + 53 = 23875, closes the chain,
		/// which spans 23875 − 12158 = 11717 across the 354 accessors.
		/// </summary>
		public static string StringAt708()
		{
			// As in every accessor, the Cache index and DecodeString's first argument are the same
			// number, 708, so the slot read and the slot passed to DecodeString always match.
			return StringTable.Cache[708] ?? StringTable.DecodeString(708, 23822, 53);
		}
	}
}
