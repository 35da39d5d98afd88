namespace App.Text
{
	internal partial class StringTable
	{
		/// <summary>
		/// One slot per table index. The highest index any accessor reads is 1171, so the table
		/// holds 1172 slots; a slot stays null until its entry is first decoded.
		/// </summary>
		internal static readonly string[] Cache = new string[1172];

		/// <summary>
		/// The encoded string data is not part of this repository, so an entry decodes to a
		/// placeholder made of its index only, e.g. "[131]". The placeholder is cached like a
		/// decoded text, is never empty and never matches a real text.
		/// </summary>
		internal static string DecodeString(int index, int offset, int length)
		{
			// Only the index goes into the text. Offset and length never affect it, so every
			// caller passing the same index gets an equal string whatever offset and length it
			// gives. For example, index 131 gives "[131]" (5 characters) and index 1171 gives
			// "[1171]" (6 characters). The result is never null or empty, which keeps a filled
			// slot from looking unfilled to the `??` in the accessors.
			string text = "[" + index + "]";
			// Storing the text before returning is what makes an index decode only once: the next
			// accessor call finds a non-null slot, and the `??` skips DecodeString. An index below
			// 0 or above 1171 throws IndexOutOfRangeException on this store. In that case no text
			// is returned and no slot changes, even though the string was already built.
			Cache[index] = text;
			// This is the same reference that was just stored. On a single thread, the first call
			// and every later call for an index therefore return one and the same instance.
			return text;
		}

		/// <summary>
		/// The offsets and lengths of these entries in the stored data are not known here, so
		/// each passes 0 for both.
		/// </summary>
		public static string CachedString4()
		{
			// Each accessor names its index twice, once in the Cache read and once in the
			// DecodeString call, and the two must match. If they differ, the slot being read stays
			// null, so every call decodes again, and a different slot gets written instead.
			// Nothing locks the read or the write. Two threads making the first call for an index
			// can both see null, both decode and both store. Their strings are equal in value but
			// may be different instances, so results should be compared by value, not by object
			// identity. Cache is readonly only as an array reference, and its slots stay writable.
			// Once any code in the assembly has written a non-null value into a slot, the accessor
			// returns that value unchanged and never decodes the index. Index 4 is the lowest
			// index read by any accessor here.
			return StringTable.Cache[4] ?? StringTable.DecodeString(4, 0, 0);
		}

		/// <summary>
		/// No accessor here reads indexes 5 to 70, so those slots are only filled if DecodeString
		/// is called directly with such an index.
		/// </summary>
		public static string CachedString71()
		{
			return StringTable.Cache[71] ?? StringTable.DecodeString(71, 0, 0);
		}

		public static string CachedString73()
		{
			return StringTable.Cache[73] ?? StringTable.DecodeString(73, 0, 0);
		}

		public static string CachedString119()
		{
			return StringTable.Cache[119] ?? StringTable.DecodeString(119, 0, 0);
		}

		public static string CachedString131()
		{
			return StringTable.Cache[131] ?? StringTable.DecodeString(131, 0, 0);
		}

		public static string CachedString134()
		{
			return StringTable.Cache[134] ?? StringTable.DecodeString(134, 0, 0);
		}

		public static string CachedString141()
		{
			return StringTable.Cache[141] ?? StringTable.DecodeString(141, 0, 0);
		}

		public static string CachedString142()
		{
			return StringTable.Cache[142] ?? StringTable.DecodeString(142, 0, 0);
		}

		public static string CachedString158()
		{
			return StringTable.Cache[158] ?? StringTable.DecodeString(158, 0, 0);
		}

		public static string CachedString166()
		{
			return StringTable.Cache[166] ?? StringTable.DecodeString(166, 0, 0);
		}

		public static string CachedString206()
		{
			return StringTable.Cache[206] ?? StringTable.DecodeString(206, 0, 0);
		}

		public static string CachedString207()
		{
			return StringTable.Cache[207] ?? StringTable.DecodeString(207, 0, 0);
		}

		public static string CachedString209()
		{
			return StringTable.Cache[209] ?? StringTable.DecodeString(209, 0, 0);
		}

		public static string CachedString210()
		{
			return StringTable.Cache[210] ?? StringTable.DecodeString(210, 0, 0);
		}

		public static string CachedString211()
		{
			return StringTable.Cache[211] ?? StringTable.DecodeString(211, 0, 0);
		}

		public static string CachedString212()
		{
			return StringTable.Cache[212] ?? StringTable.DecodeString(212, 0, 0);
		}

		public static string CachedString230()
		{
			return StringTable.Cache[230] ?? StringTable.DecodeString(230, 0, 0);
		}

		public static string CachedString254()
		{
			return StringTable.Cache[254] ?? StringTable.DecodeString(254, 0, 0);
		}

		public static string CachedString255()
		{
			return StringTable.Cache[255] ?? StringTable.DecodeString(255, 0, 0);
		}

		public static string CachedString256()
		{
			return StringTable.Cache[256] ?? StringTable.DecodeString(256, 0, 0);
		}

		public static string CachedString257()
		{
			return StringTable.Cache[257] ?? StringTable.DecodeString(257, 0, 0);
		}

		public static string CachedString258()
		{
			return StringTable.Cache[258] ?? StringTable.DecodeString(258, 0, 0);
		}

		public static string CachedString259()
		{
			return StringTable.Cache[259] ?? StringTable.DecodeString(259, 0, 0);
		}

		public static string CachedString260()
		{
			return StringTable.Cache[260] ?? StringTable.DecodeString(260, 0, 0);
		}

		public static string CachedString261()
		{
			return StringTable.Cache[261] ?? StringTable.DecodeString(261, 0, 0);
		}

		public static string CachedString262()
		{
			return StringTable.Cache[262] ?? StringTable.DecodeString(262, 0, 0);
		}

		public static string CachedString263()
		{
			return StringTable.Cache[263] ?? StringTable.DecodeString(263, 0, 0);
		}

		public static string CachedString264()
		{
			return StringTable.Cache[264] ?? StringTable.DecodeString(264, 0, 0);
		}

		public static string CachedString265()
		{
			return StringTable.Cache[265] ?? StringTable.DecodeString(265, 0, 0);
		}

		public static string CachedString266()
		{
			return StringTable.Cache[266] ?? StringTable.DecodeString(266, 0, 0);
		}

		public static string CachedString267()
		{
			return StringTable.Cache[267] ?? StringTable.DecodeString(267, 0, 0);
		}

		public static string CachedString268()
		{
			return StringTable.Cache[268] ?? StringTable.DecodeString(268, 0, 0);
		}

		public static string CachedString269()
		{
			return StringTable.Cache[269] ?? StringTable.DecodeString(269, 0, 0);
		}

		public static string CachedString270()
		{
			return StringTable.Cache[270] ?? StringTable.DecodeString(270, 0, 0);
		}

		public static string CachedString271()
		{
			return StringTable.Cache[271] ?? StringTable.DecodeString(271, 0, 0);
		}

		public static string CachedString272()
		{
			return StringTable.Cache[272] ?? StringTable.DecodeString(272, 0, 0);
		}

		public static string CachedString273()
		{
			return StringTable.Cache[273] ?? StringTable.DecodeString(273, 0, 0);
		}

		public static string CachedString274()
		{
			return StringTable.Cache[274] ?? StringTable.DecodeString(274, 0, 0);
		}

		public static string CachedString275()
		{
			return StringTable.Cache[275] ?? StringTable.DecodeString(275, 0, 0);
		}

		public static string CachedString276()
		{
			return StringTable.Cache[276] ?? StringTable.DecodeString(276, 0, 0);
		}

		public static string CachedString277()
		{
			return StringTable.Cache[277] ?? StringTable.DecodeString(277, 0, 0);
		}

		public static string CachedString278()
		{
			return StringTable.Cache[278] ?? StringTable.DecodeString(278, 0, 0);
		}

		public static string CachedString279()
		{
			return StringTable.Cache[279] ?? StringTable.DecodeString(279, 0, 0);
		}

		public static string CachedString280()
		{
			return StringTable.Cache[280] ?? StringTable.DecodeString(280, 0, 0);
		}

		public static string CachedString281()
		{
			return StringTable.Cache[281] ?? StringTable.DecodeString(281, 0, 0);
		}

		public static string CachedString282()
		{
			return StringTable.Cache[282] ?? StringTable.DecodeString(282, 0, 0);
		}

		public static string CachedString283()
		{
			return StringTable.Cache[283] ?? StringTable.DecodeString(283, 0, 0);
		}

		public static string CachedString284()
		{
			return StringTable.Cache[284] ?? StringTable.DecodeString(284, 0, 0);
		}

		public static string CachedString285()
		{
			return StringTable.Cache[285] ?? StringTable.DecodeString(285, 0, 0);
		}

		public static string CachedString286()
		{
			return StringTable.Cache[286] ?? StringTable.DecodeString(286, 0, 0);
		}

		public static string CachedString287()
		{
			return StringTable.Cache[287] ?? StringTable.DecodeString(287, 0, 0);
		}

		public static string CachedString288()
		{
			return StringTable.Cache[288] ?? StringTable.DecodeString(288, 0, 0);
		}

		public static string CachedString289()
		{
			return StringTable.Cache[289] ?? StringTable.DecodeString(289, 0, 0);
		}

		public static string CachedString290()
		{
			return StringTable.Cache[290] ?? StringTable.DecodeString(290, 0, 0);
		}

		public static string CachedString291()
		{
			return StringTable.Cache[291] ?? StringTable.DecodeString(291, 0, 0);
		}

		/// <summary>
		/// 329 stands alone, between the run that ends at 291 and the run that starts at 757.
		/// Nothing reads the slots between those indexes.
		/// </summary>
		public static string CachedString329()
		{
			return StringTable.Cache[329] ?? StringTable.DecodeString(329, 0, 0);
		}

		/// <summary>
		/// From here on, the accessors are named GetString instead of CachedString. The body is the
		/// same lookup and decode on first use, so the two name forms differ in nothing but the
		/// name. Index 757 follows a gap: no accessor reads 330 to 756.
		/// </summary>
		public static string GetString757()
		{
			return StringTable.Cache[757] ?? StringTable.DecodeString(757, 0, 0);
		}

		public static string GetString758()
		{
			return StringTable.Cache[758] ?? StringTable.DecodeString(758, 0, 0);
		}

		public static string GetString759()
		{
			return StringTable.Cache[759] ?? StringTable.DecodeString(759, 0, 0);
		}

		public static string GetString760()
		{
			return StringTable.Cache[760] ?? StringTable.DecodeString(760, 0, 0);
		}

		public static string GetString761()
		{
			return StringTable.Cache[761] ?? StringTable.DecodeString(761, 0, 0);
		}

		public static string GetString762()
		{
			return StringTable.Cache[762] ?? StringTable.DecodeString(762, 0, 0);
		}

		public static string GetString763()
		{
			return StringTable.Cache[763] ?? StringTable.DecodeString(763, 0, 0);
		}

		public static string GetString764()
		{
			return StringTable.Cache[764] ?? StringTable.DecodeString(764, 0, 0);
		}

		public static string GetString765()
		{
			return StringTable.Cache[765] ?? StringTable.DecodeString(765, 0, 0);
		}

		public static string GetString766()
		{
			return StringTable.Cache[766] ?? StringTable.DecodeString(766, 0, 0);
		}

		public static string GetString767()
		{
			return StringTable.Cache[767] ?? StringTable.DecodeString(767, 0, 0);
		}

		public static string GetString768()
		{
			return StringTable.Cache[768] ?? StringTable.DecodeString(768, 0, 0);
		}

		public static string GetString769()
		{
			return StringTable.Cache[769] ?? StringTable.DecodeString(769, 0, 0);
		}

		public static string GetString770()
		{
			return StringTable.Cache[770] ?? StringTable.DecodeString(770, 0, 0);
		}

		public static string GetString771()
		{
			return StringTable.Cache[771] ?? StringTable.DecodeString(771, 0, 0);
		}

		public static string GetString772()
		{
			return StringTable.Cache[772] ?? StringTable.DecodeString(772, 0, 0);
		}

		public static string GetString773()
		{
			return StringTable.Cache[773] ?? StringTable.DecodeString(773, 0, 0);
		}

		public static string GetString774()
		{
			return StringTable.Cache[774] ?? StringTable.DecodeString(774, 0, 0);
		}

		public static string GetString775()
		{
			return StringTable.Cache[775] ?? StringTable.DecodeString(775, 0, 0);
		}

		public static string GetString776()
		{
			return StringTable.Cache[776] ?? StringTable.DecodeString(776, 0, 0);
		}

		public static string GetString777()
		{
			return StringTable.Cache[777] ?? StringTable.DecodeString(777, 0, 0);
		}

		public static string GetString778()
		{
			return StringTable.Cache[778] ?? StringTable.DecodeString(778, 0, 0);
		}

		public static string GetString779()
		{
			return StringTable.Cache[779] ?? StringTable.DecodeString(779, 0, 0);
		}

		public static string GetString780()
		{
			return StringTable.Cache[780] ?? StringTable.DecodeString(780, 0, 0);
		}

		public static string GetString781()
		{
			return StringTable.Cache[781] ?? StringTable.DecodeString(781, 0, 0);
		}

		public static string GetString782()
		{
			return StringTable.Cache[782] ?? StringTable.DecodeString(782, 0, 0);
		}

		public static string GetString783()
		{
			return StringTable.Cache[783] ?? StringTable.DecodeString(783, 0, 0);
		}

		public static string GetString784()
		{
			return StringTable.Cache[784] ?? StringTable.DecodeString(784, 0, 0);
		}

		public static string GetString785()
		{
			return StringTable.Cache[785] ?? StringTable.DecodeString(785, 0, 0);
		}

		public static string GetString786()
		{
			return StringTable.Cache[786] ?? StringTable.DecodeString(786, 0, 0);
		}

		public static string GetString787()
		{
			return StringTable.Cache[787] ?? StringTable.DecodeString(787, 0, 0);
		}

		public static string GetString788()
		{
			return StringTable.Cache[788] ?? StringTable.DecodeString(788, 0, 0);
		}

		public static string GetString789()
		{
			return StringTable.Cache[789] ?? StringTable.DecodeString(789, 0, 0);
		}

		public static string GetString790()
		{
			return StringTable.Cache[790] ?? StringTable.DecodeString(790, 0, 0);
		}

		public static string GetString791()
		{
			return StringTable.Cache[791] ?? StringTable.DecodeString(791, 0, 0);
		}

		public static string GetString792()
		{
			return StringTable.Cache[792] ?? StringTable.DecodeString(792, 0, 0);
		}

		public static string GetString793()
		{
			return StringTable.Cache[793] ?? StringTable.DecodeString(793, 0, 0);
		}

		public static string GetString794()
		{
			return StringTable.Cache[794] ?? StringTable.DecodeString(794, 0, 0);
		}

		public static string GetString795()
		{
			return StringTable.Cache[795] ?? StringTable.DecodeString(795, 0, 0);
		}

		public static string GetString796()
		{
			return StringTable.Cache[796] ?? StringTable.DecodeString(796, 0, 0);
		}

		public static string GetString797()
		{
			return StringTable.Cache[797] ?? StringTable.DecodeString(797, 0, 0);
		}

		public static string GetString798()
		{
			return StringTable.Cache[798] ?? StringTable.DecodeString(798, 0, 0);
		}

		public static string GetString799()
		{
			return StringTable.Cache[799] ?? StringTable.DecodeString(799, 0, 0);
		}

		/// <summary>
		/// 843 stands alone. Indexes 800 to 842 and 844 to 846 have no accessor, and the next run
		/// starts at 847.
		/// </summary>
		public static string GetString843()
		{
			return StringTable.Cache[843] ?? StringTable.DecodeString(843, 0, 0);
		}

		public static string GetString847()
		{
			return StringTable.Cache[847] ?? StringTable.DecodeString(847, 0, 0);
		}

		public static string GetString848()
		{
			return StringTable.Cache[848] ?? StringTable.DecodeString(848, 0, 0);
		}

		public static string GetString849()
		{
			return StringTable.Cache[849] ?? StringTable.DecodeString(849, 0, 0);
		}

		public static string GetString850()
		{
			return StringTable.Cache[850] ?? StringTable.DecodeString(850, 0, 0);
		}

		public static string GetString851()
		{
			return StringTable.Cache[851] ?? StringTable.DecodeString(851, 0, 0);
		}

		public static string GetString852()
		{
			return StringTable.Cache[852] ?? StringTable.DecodeString(852, 0, 0);
		}

		public static string GetString853()
		{
			return StringTable.Cache[853] ?? StringTable.DecodeString(853, 0, 0);
		}

		public static string GetString854()
		{
			return StringTable.Cache[854] ?? StringTable.DecodeString(854, 0, 0);
		}

		public static string GetString855()
		{
			return StringTable.Cache[855] ?? StringTable.DecodeString(855, 0, 0);
		}

		public static string GetString856()
		{
			return StringTable.Cache[856] ?? StringTable.DecodeString(856, 0, 0);
		}

		public static string GetString857()
		{
			return StringTable.Cache[857] ?? StringTable.DecodeString(857, 0, 0);
		}

		public static string GetString858()
		{
			return StringTable.Cache[858] ?? StringTable.DecodeString(858, 0, 0);
		}

		public static string GetString859()
		{
			return StringTable.Cache[859] ?? StringTable.DecodeString(859, 0, 0);
		}

		public static string GetString860()
		{
			return StringTable.Cache[860] ?? StringTable.DecodeString(860, 0, 0);
		}

		public static string GetString861()
		{
			return StringTable.Cache[861] ?? StringTable.DecodeString(861, 0, 0);
		}

		public static string GetString862()
		{
			return StringTable.Cache[862] ?? StringTable.DecodeString(862, 0, 0);
		}

		public static string GetString863()
		{
			return StringTable.Cache[863] ?? StringTable.DecodeString(863, 0, 0);
		}

		public static string GetString864()
		{
			return StringTable.Cache[864] ?? StringTable.DecodeString(864, 0, 0);
		}

		public static string GetString865()
		{
			return StringTable.Cache[865] ?? StringTable.DecodeString(865, 0, 0);
		}

		public static string GetString866()
		{
			return StringTable.Cache[866] ?? StringTable.DecodeString(866, 0, 0);
		}

		public static string GetString867()
		{
			return StringTable.Cache[867] ?? StringTable.DecodeString(867, 0, 0);
		}

		public static string GetString868()
		{
			return StringTable.Cache[868] ?? StringTable.DecodeString(868, 0, 0);
		}

		public static string GetString869()
		{
			return StringTable.Cache[869] ?? StringTable.DecodeString(869, 0, 0);
		}

		public static string GetString870()
		{
			return StringTable.Cache[870] ?? StringTable.DecodeString(870, 0, 0);
		}

		public static string GetString871()
		{
			return StringTable.Cache[871] ?? StringTable.DecodeString(871, 0, 0);
		}

		public static string GetString872()
		{
			return StringTable.Cache[872] ?? StringTable.DecodeString(872, 0, 0);
		}

		public static string GetString873()
		{
			return StringTable.Cache[873] ?? StringTable.DecodeString(873, 0, 0);
		}

		public static string GetString874()
		{
			return StringTable.Cache[874] ?? StringTable.DecodeString(874, 0, 0);
		}

		public static string GetString875()
		{
			return StringTable.Cache[875] ?? StringTable.DecodeString(875, 0, 0);
		}

		public static string GetString876()
		{
			return StringTable.Cache[876] ?? StringTable.DecodeString(876, 0, 0);
		}

		public static string GetString877()
		{
			return StringTable.Cache[877] ?? StringTable.DecodeString(877, 0, 0);
		}

		public static string GetString878()
		{
			return StringTable.Cache[878] ?? StringTable.DecodeString(878, 0, 0);
		}

		public static string GetString879()
		{
			return StringTable.Cache[879] ?? StringTable.DecodeString(879, 0, 0);
		}

		public static string GetString880()
		{
			return StringTable.Cache[880] ?? StringTable.DecodeString(880, 0, 0);
		}

		public static string GetString881()
		{
			return StringTable.Cache[881] ?? StringTable.DecodeString(881, 0, 0);
		}

		public static string GetString882()
		{
			return StringTable.Cache[882] ?? StringTable.DecodeString(882, 0, 0);
		}

		public static string GetString883()
		{
			return StringTable.Cache[883] ?? StringTable.DecodeString(883, 0, 0);
		}

		public static string GetString884()
		{
			return StringTable.Cache[884] ?? StringTable.DecodeString(884, 0, 0);
		}

		public static string GetString885()
		{
			return StringTable.Cache[885] ?? StringTable.DecodeString(885, 0, 0);
		}

		public static string GetString886()
		{
			return StringTable.Cache[886] ?? StringTable.DecodeString(886, 0, 0);
		}

		public static string GetString887()
		{
			return StringTable.Cache[887] ?? StringTable.DecodeString(887, 0, 0);
		}

		public static string GetString888()
		{
			return StringTable.Cache[888] ?? StringTable.DecodeString(888, 0, 0);
		}

		public static string GetString889()
		{
			return StringTable.Cache[889] ?? StringTable.DecodeString(889, 0, 0);
		}

		public static string GetString890()
		{
			return StringTable.Cache[890] ?? StringTable.DecodeString(890, 0, 0);
		}

		public static string GetString891()
		{
			return StringTable.Cache[891] ?? StringTable.DecodeString(891, 0, 0);
		}

		public static string GetString892()
		{
			return StringTable.Cache[892] ?? StringTable.DecodeString(892, 0, 0);
		}

		public static string GetString893()
		{
			return StringTable.Cache[893] ?? StringTable.DecodeString(893, 0, 0);
		}

		public static string GetString894()
		{
			return StringTable.Cache[894] ?? StringTable.DecodeString(894, 0, 0);
		}

		public static string GetString895()
		{
			return StringTable.Cache[895] ?? StringTable.DecodeString(895, 0, 0);
		}

		public static string GetString896()
		{
			return StringTable.Cache[896] ?? StringTable.DecodeString(896, 0, 0);
		}

		public static string GetString897()
		{
			return StringTable.Cache[897] ?? StringTable.DecodeString(897, 0, 0);
		}

		public static string GetString898()
		{
			return StringTable.Cache[898] ?? StringTable.DecodeString(898, 0, 0);
		}

		public static string GetString899()
		{
			return StringTable.Cache[899] ?? StringTable.DecodeString(899, 0, 0);
		}

		public static string GetString900()
		{
			return StringTable.Cache[900] ?? StringTable.DecodeString(900, 0, 0);
		}

		public static string GetString901()
		{
			return StringTable.Cache[901] ?? StringTable.DecodeString(901, 0, 0);
		}

		public static string GetString902()
		{
			return StringTable.Cache[902] ?? StringTable.DecodeString(902, 0, 0);
		}

		public static string GetString903()
		{
			return StringTable.Cache[903] ?? StringTable.DecodeString(903, 0, 0);
		}

		public static string GetString904()
		{
			return StringTable.Cache[904] ?? StringTable.DecodeString(904, 0, 0);
		}

		public static string GetString905()
		{
			return StringTable.Cache[905] ?? StringTable.DecodeString(905, 0, 0);
		}

		public static string GetString906()
		{
			return StringTable.Cache[906] ?? StringTable.DecodeString(906, 0, 0);
		}

		public static string GetString907()
		{
			return StringTable.Cache[907] ?? StringTable.DecodeString(907, 0, 0);
		}

		public static string GetString908()
		{
			return StringTable.Cache[908] ?? StringTable.DecodeString(908, 0, 0);
		}

		public static string GetString909()
		{
			return StringTable.Cache[909] ?? StringTable.DecodeString(909, 0, 0);
		}

		public static string GetString910()
		{
			return StringTable.Cache[910] ?? StringTable.DecodeString(910, 0, 0);
		}

		public static string GetString911()
		{
			return StringTable.Cache[911] ?? StringTable.DecodeString(911, 0, 0);
		}

		public static string GetString912()
		{
			return StringTable.Cache[912] ?? StringTable.DecodeString(912, 0, 0);
		}

		public static string GetString913()
		{
			return StringTable.Cache[913] ?? StringTable.DecodeString(913, 0, 0);
		}

		public static string GetString914()
		{
			return StringTable.Cache[914] ?? StringTable.DecodeString(914, 0, 0);
		}

		public static string GetString915()
		{
			return StringTable.Cache[915] ?? StringTable.DecodeString(915, 0, 0);
		}

		public static string GetString916()
		{
			return StringTable.Cache[916] ?? StringTable.DecodeString(916, 0, 0);
		}

		public static string GetString917()
		{
			return StringTable.Cache[917] ?? StringTable.DecodeString(917, 0, 0);
		}

		public static string GetString918()
		{
			return StringTable.Cache[918] ?? StringTable.DecodeString(918, 0, 0);
		}

		public static string GetString919()
		{
			return StringTable.Cache[919] ?? StringTable.DecodeString(919, 0, 0);
		}

		public static string GetString920()
		{
			return StringTable.Cache[920] ?? StringTable.DecodeString(920, 0, 0);
		}

		public static string GetString921()
		{
			return StringTable.Cache[921] ?? StringTable.DecodeString(921, 0, 0);
		}

		public static string GetString922()
		{
			return StringTable.Cache[922] ?? StringTable.DecodeString(922, 0, 0);
		}

		public static string GetString923()
		{
			return StringTable.Cache[923] ?? StringTable.DecodeString(923, 0, 0);
		}

		public static string GetString924()
		{
			return StringTable.Cache[924] ?? StringTable.DecodeString(924, 0, 0);
		}

		public static string GetString925()
		{
			return StringTable.Cache[925] ?? StringTable.DecodeString(925, 0, 0);
		}

		public static string GetString926()
		{
			return StringTable.Cache[926] ?? StringTable.DecodeString(926, 0, 0);
		}

		/// <summary>
		/// The run from 847 ends at 926. Indexes 927 to 998 have no accessor, and a new run covers
		/// 999 to 1021.
		/// </summary>
		public static string GetString999()
		{
			return StringTable.Cache[999] ?? StringTable.DecodeString(999, 0, 0);
		}

		public static string GetString1000()
		{
			return StringTable.Cache[1000] ?? StringTable.DecodeString(1000, 0, 0);
		}

		public static string GetString1001()
		{
			return StringTable.Cache[1001] ?? StringTable.DecodeString(1001, 0, 0);
		}

		public static string GetString1002()
		{
			return StringTable.Cache[1002] ?? StringTable.DecodeString(1002, 0, 0);
		}

		public static string GetString1003()
		{
			return StringTable.Cache[1003] ?? StringTable.DecodeString(1003, 0, 0);
		}

		public static string GetString1004()
		{
			return StringTable.Cache[1004] ?? StringTable.DecodeString(1004, 0, 0);
		}

		public static string GetString1005()
		{
			return StringTable.Cache[1005] ?? StringTable.DecodeString(1005, 0, 0);
		}

		public static string GetString1006()
		{
			return StringTable.Cache[1006] ?? StringTable.DecodeString(1006, 0, 0);
		}

		public static string GetString1007()
		{
			return StringTable.Cache[1007] ?? StringTable.DecodeString(1007, 0, 0);
		}

		public static string GetString1008()
		{
			return StringTable.Cache[1008] ?? StringTable.DecodeString(1008, 0, 0);
		}

		public static string GetString1009()
		{
			return StringTable.Cache[1009] ?? StringTable.DecodeString(1009, 0, 0);
		}

		public static string GetString1010()
		{
			return StringTable.Cache[1010] ?? StringTable.DecodeString(1010, 0, 0);
		}

		public static string GetString1011()
		{
			return StringTable.Cache[1011] ?? StringTable.DecodeString(1011, 0, 0);
		}

		public static string GetString1012()
		{
			return StringTable.Cache[1012] ?? StringTable.DecodeString(1012, 0, 0);
		}

		public static string GetString1013()
		{
			return StringTable.Cache[1013] ?? StringTable.DecodeString(1013, 0, 0);
		}

		public static string GetString1014()
		{
			return StringTable.Cache[1014] ?? StringTable.DecodeString(1014, 0, 0);
		}

		public static string GetString1015()
		{
			return StringTable.Cache[1015] ?? StringTable.DecodeString(1015, 0, 0);
		}

		public static string GetString1016()
		{
			return StringTable.Cache[1016] ?? StringTable.DecodeString(1016, 0, 0);
		}

		public static string GetString1017()
		{
			return StringTable.Cache[1017] ?? StringTable.DecodeString(1017, 0, 0);
		}

		public static string GetString1018()
		{
			return StringTable.Cache[1018] ?? StringTable.DecodeString(1018, 0, 0);
		}

		public static string GetString1019()
		{
			return StringTable.Cache[1019] ?? StringTable.DecodeString(1019, 0, 0);
		}

		public static string GetString1020()
		{
			return StringTable.Cache[1020] ?? StringTable.DecodeString(1020, 0, 0);
		}

		public static string GetString1021()
		{
			return StringTable.Cache[1021] ?? StringTable.DecodeString(1021, 0, 0);
		}

		/// <summary>
		/// No accessor reads indexes 1022 to 1038. This run covers 1039 to 1059 and continues
		/// without a gap into the CachedString accessors at 1060.
		/// </summary>
		public static string GetString1039()
		{
			return StringTable.Cache[1039] ?? StringTable.DecodeString(1039, 0, 0);
		}

		public static string GetString1040()
		{
			return StringTable.Cache[1040] ?? StringTable.DecodeString(1040, 0, 0);
		}

		public static string GetString1041()
		{
			return StringTable.Cache[1041] ?? StringTable.DecodeString(1041, 0, 0);
		}

		public static string GetString1042()
		{
			return StringTable.Cache[1042] ?? StringTable.DecodeString(1042, 0, 0);
		}

		public static string GetString1043()
		{
			return StringTable.Cache[1043] ?? StringTable.DecodeString(1043, 0, 0);
		}

		public static string GetString1044()
		{
			return StringTable.Cache[1044] ?? StringTable.DecodeString(1044, 0, 0);
		}

		public static string GetString1045()
		{
			return StringTable.Cache[1045] ?? StringTable.DecodeString(1045, 0, 0);
		}

		public static string GetString1046()
		{
			return StringTable.Cache[1046] ?? StringTable.DecodeString(1046, 0, 0);
		}

		public static string GetString1047()
		{
			return StringTable.Cache[1047] ?? StringTable.DecodeString(1047, 0, 0);
		}

		public static string GetString1048()
		{
			return StringTable.Cache[1048] ?? StringTable.DecodeString(1048, 0, 0);
		}

		public static string GetString1049()
		{
			return StringTable.Cache[1049] ?? StringTable.DecodeString(1049, 0, 0);
		}

		public static string GetString1050()
		{
			return StringTable.Cache[1050] ?? StringTable.DecodeString(1050, 0, 0);
		}

		public static string GetString1051()
		{
			return StringTable.Cache[1051] ?? StringTable.DecodeString(1051, 0, 0);
		}

		public static string GetString1052()
		{
			return StringTable.Cache[1052] ?? StringTable.DecodeString(1052, 0, 0);
		}

		public static string GetString1053()
		{
			return StringTable.Cache[1053] ?? StringTable.DecodeString(1053, 0, 0);
		}

		public static string GetString1054()
		{
			return StringTable.Cache[1054] ?? StringTable.DecodeString(1054, 0, 0);
		}

		public static string GetString1055()
		{
			return StringTable.Cache[1055] ?? StringTable.DecodeString(1055, 0, 0);
		}

		public static string GetString1056()
		{
			return StringTable.Cache[1056] ?? StringTable.DecodeString(1056, 0, 0);
		}

		public static string GetString1057()
		{
			return StringTable.Cache[1057] ?? StringTable.DecodeString(1057, 0, 0);
		}

		public static string GetString1058()
		{
			return StringTable.Cache[1058] ?? StringTable.DecodeString(1058, 0, 0);
		}

		public static string GetString1059()
		{
			return StringTable.Cache[1059] ?? StringTable.DecodeString(1059, 0, 0);
		}

		/// <summary>
		/// The names switch back to CachedString for indexes 1060 to 1066. Lookup and caching are
		/// unchanged, so callers can rely on the same rule as for every GetString accessor.
		/// </summary>
		public static string CachedString1060()
		{
			return StringTable.Cache[1060] ?? StringTable.DecodeString(1060, 0, 0);
		}

		public static string CachedString1061()
		{
			return StringTable.Cache[1061] ?? StringTable.DecodeString(1061, 0, 0);
		}

		public static string CachedString1062()
		{
			return StringTable.Cache[1062] ?? StringTable.DecodeString(1062, 0, 0);
		}

		public static string CachedString1063()
		{
			return StringTable.Cache[1063] ?? StringTable.DecodeString(1063, 0, 0);
		}

		public static string CachedString1064()
		{
			return StringTable.Cache[1064] ?? StringTable.DecodeString(1064, 0, 0);
		}

		public static string CachedString1065()
		{
			return StringTable.Cache[1065] ?? StringTable.DecodeString(1065, 0, 0);
		}

		public static string CachedString1066()
		{
			return StringTable.Cache[1066] ?? StringTable.DecodeString(1066, 0, 0);
		}

		/// <summary>
		/// No accessor reads indexes 1067 to 1083. This run covers 1084 to 1121.
		/// </summary>
		public static string GetString1084()
		{
			return StringTable.Cache[1084] ?? StringTable.DecodeString(1084, 0, 0);
		}

		public static string GetString1085()
		{
			return StringTable.Cache[1085] ?? StringTable.DecodeString(1085, 0, 0);
		}

		public static string GetString1086()
		{
			return StringTable.Cache[1086] ?? StringTable.DecodeString(1086, 0, 0);
		}

		public static string GetString1087()
		{
			return StringTable.Cache[1087] ?? StringTable.DecodeString(1087, 0, 0);
		}

		public static string GetString1088()
		{
			return StringTable.Cache[1088] ?? StringTable.DecodeString(1088, 0, 0);
		}

		public static string GetString1089()
		{
			return StringTable.Cache[1089] ?? StringTable.DecodeString(1089, 0, 0);
		}

		public static string GetString1090()
		{
			return StringTable.Cache[1090] ?? StringTable.DecodeString(1090, 0, 0);
		}

		public static string GetString1091()
		{
			return StringTable.Cache[1091] ?? StringTable.DecodeString(1091, 0, 0);
		}

		public static string GetString1092()
		{
			return StringTable.Cache[1092] ?? StringTable.DecodeString(1092, 0, 0);
		}

		public static string GetString1093()
		{
			return StringTable.Cache[1093] ?? StringTable.DecodeString(1093, 0, 0);
		}

		public static string GetString1094()
		{
			return StringTable.Cache[1094] ?? StringTable.DecodeString(1094, 0, 0);
		}

		public static string GetString1095()
		{
			return StringTable.Cache[1095] ?? StringTable.DecodeString(1095, 0, 0);
		}

		public static string GetString1096()
		{
			return StringTable.Cache[1096] ?? StringTable.DecodeString(1096, 0, 0);
		}

		public static string GetString1097()
		{
			return StringTable.Cache[1097] ?? StringTable.DecodeString(1097, 0, 0);
		}

		public static string GetString1098()
		{
			return StringTable.Cache[1098] ?? StringTable.DecodeString(1098, 0, 0);
		}

		public static string GetString1099()
		{
			return StringTable.Cache[1099] ?? StringTable.DecodeString(1099, 0, 0);
		}

		public static string GetString1100()
		{
			return StringTable.Cache[1100] ?? StringTable.DecodeString(1100, 0, 0);
		}

		public static string GetString1101()
		{
			return StringTable.Cache[1101] ?? StringTable.DecodeString(1101, 0, 0);
		}

		public static string GetString1102()
		{
			return StringTable.Cache[1102] ?? StringTable.DecodeString(1102, 0, 0);
		}

		public static string GetString1103()
		{
			return StringTable.Cache[1103] ?? StringTable.DecodeString(1103, 0, 0);
		}

		public static string GetString1104()
		{
			return StringTable.Cache[1104] ?? StringTable.DecodeString(1104, 0, 0);
		}

		public static string GetString1105()
		{
			return StringTable.Cache[1105] ?? StringTable.DecodeString(1105, 0, 0);
		}

		public static string GetString1106()
		{
			return StringTable.Cache[1106] ?? StringTable.DecodeString(1106, 0, 0);
		}

		public static string GetString1107()
		{
			return StringTable.Cache[1107] ?? StringTable.DecodeString(1107, 0, 0);
		}

		public static string GetString1108()
		{
			return StringTable.Cache[1108] ?? StringTable.DecodeString(1108, 0, 0);
		}

		public static string GetString1109()
		{
			return StringTable.Cache[1109] ?? StringTable.DecodeString(1109, 0, 0);
		}

		public static string GetString1110()
		{
			return StringTable.Cache[1110] ?? StringTable.DecodeString(1110, 0, 0);
		}

		public static string GetString1111()
		{
			return StringTable.Cache[1111] ?? StringTable.DecodeString(1111, 0, 0);
		}

		public static string GetString1112()
		{
			return StringTable.Cache[1112] ?? StringTable.DecodeString(1112, 0, 0);
		}

		public static string GetString1113()
		{
			return StringTable.Cache[1113] ?? StringTable.DecodeString(1113, 0, 0);
		}

		public static string GetString1114()
		{
			return StringTable.Cache[1114] ?? StringTable.DecodeString(1114, 0, 0);
		}

		public static string GetString1115()
		{
			return StringTable.Cache[1115] ?? StringTable.DecodeString(1115, 0, 0);
		}

		public static string GetString1116()
		{
			return StringTable.Cache[1116] ?? StringTable.DecodeString(1116, 0, 0);
		}

		public static string GetString1117()
		{
			return StringTable.Cache[1117] ?? StringTable.DecodeString(1117, 0, 0);
		}

		public static string GetString1118()
		{
			return StringTable.Cache[1118] ?? StringTable.DecodeString(1118, 0, 0);
		}

		public static string GetString1119()
		{
			return StringTable.Cache[1119] ?? StringTable.DecodeString(1119, 0, 0);
		}

		public static string GetString1120()
		{
			return StringTable.Cache[1120] ?? StringTable.DecodeString(1120, 0, 0);
		}

		public static string GetString1121()
		{
			return StringTable.Cache[1121] ?? StringTable.DecodeString(1121, 0, 0);
		}

		/// <summary>
		/// No accessor reads indexes 1122 to 1166. The final run covers 1167 to 1171, the top of
		/// the Cache range.
		/// </summary>
		public static string GetString1167()
		{
			return StringTable.Cache[1167] ?? StringTable.DecodeString(1167, 0, 0);
		}

		public static string GetString1168()
		{
			return StringTable.Cache[1168] ?? StringTable.DecodeString(1168, 0, 0);
		}

		public static string GetString1169()
		{
			return StringTable.Cache[1169] ?? StringTable.DecodeString(1169, 0, 0);
		}

		public static string GetString1170()
		{
			return StringTable.Cache[1170] ?? StringTable.DecodeString(1170, 0, 0);
		}

		/// <summary>
		/// 1171 is the last index the 1172-slot Cache can hold. An accessor for 1172 or above would
		/// throw IndexOutOfRangeException on its Cache read unless the array length grows with it.
		/// </summary>
		public static string GetString1171()
		{
			return StringTable.Cache[1171] ?? StringTable.DecodeString(1171, 0, 0);
		}
	}
}
