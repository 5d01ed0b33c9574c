/*
 * Declares the numeric codes and one packed struct passed to a speech-synthesis engine's native
 * API: text boundaries, dictionary and input kinds, language-mode settings, PCM formats, phone
 * identifiers, user-dictionary word kinds and waveform parameters. Several enums carry
 * EnumDisplayName attributes so each member can be shown with a label. The members of
 * LangPrameterKind line up by name with the five LangParameter* enums, whose values supply the
 * setting chosen.
 */
using System;
using System.Runtime.InteropServices;
using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.Voices.FS.Parameters;

/// <summary>
/// The two values are separate bits (1 and 2), and the enum is backed by uint rather than int.
/// </summary>
public enum Boundary : uint
{
	AFS3_BOUNDARY_SENTENCE = 0x0001,
	AFS3_BOUNDARY_WORD = 0x0002,
}


/// <summary>
/// Numbering starts at 1, so default(DictionaryKind) is 0, which matches no named member.
/// </summary>
public enum DictionaryKind
{
	ATTS_D_DIC_KIND_LNG = 0x0001,	/* 言語辞書 */
	ATTS_D_DIC_KIND_USER = 0x0002,	/* ユーザ辞書 */
	ATTS_D_DIC_KIND_WAVE = 0x0003,	/* 波形辞書 */
	ATTS_D_DIC_KIND_EXP = 0x0004,	/* 言語展開辞書 */
	ATTS_D_DIC_KIND_PROS = 0x0005	/* F0/DUR辞書 */
}

public enum InputKind
{
	ATTS_D_INPUT_KIND_TEXT = 0x0001,
	/// <summary>
	/// 0x002 is the same value as 0x0002, so the kinds run 1 through 5 without gaps.
	/// </summary>
	ATTS_D_INPUT_KIND_PHONETIC = 0x002,
	ATTS_D_INPUT_KIND_DP = 0x0003,
	ATTS_D_INPUT_KIND_MML = 0x0004,
	ATTS_D_INPUT_KIND_EXP = 0x0005
}

/// <summary>
/// Numbering starts at 1, so an unset field of this type holds 0, which no member names.
/// </summary>
public enum LangParameterNumeric : int
{
	[EnumDisplayName("自動読みモード（デフォルト）")]
	ATTS_D_MODE_NUM_AUTO = 0x0001,
	[EnumDisplayName("桁読みモード")]
	ATTS_D_MODE_NUM_KETA = 0x0002,
	[EnumDisplayName("棒読みモード")]
	ATTS_D_MODE_NUM_BOU = 0x0003
}

public enum LangParameterOutCharWidth:int
{
	[EnumDisplayName("半角文字")]
	ATTS_D_MODE_OUTCHAR_WIDTH_HALF = 0x0001,
	[EnumDisplayName("全角文字(デフォルト)")]
	ATTS_D_MODE_OUTCHAR_WIDTH_FULL = 0x0002
}

/// <summary>
/// Each separator mode is a single bit, so modes combine with OR; for example, KUTEN | TOUTEN is
/// 0x03. ALL (0xFF) is the OR of all eight bits from 0x01 to 0x80. AUTO is 0, the empty set, so
/// HasFlag(AUTO) is true for every value.
/// </summary>
[Flags]
public enum LangParameterParse:int
{
	[EnumDisplayName("自動読みモード（デフォルト）")]
	ATTS_D_SPL_AUTO = 0x0000,
	[EnumDisplayName("句点切りモード")]
	ATTS_D_SPL_KUTEN = 0x0001,
	[EnumDisplayName("読点切りモード")]
	ATTS_D_SPL_TOUTEN = 0x0002,
	[EnumDisplayName("コンマ区切りモード")]
	ATTS_D_SPL_COMMA = 0x0004,
	[EnumDisplayName("ピリオド区切りモード")]
	ATTS_D_SPL_PIRIOD = 0x0008,
	[EnumDisplayName("感嘆符区切りモード")]
	ATTS_D_SPL_EXCLAMATION = 0x0010,
	[EnumDisplayName("疑問符区切りモード")]
	ATTS_D_SPL_QUESTION = 0x0020,
	[EnumDisplayName("リターン区切りモード")]
	ATTS_D_SPL_RETURN = 0x0040,
	[EnumDisplayName("枠線区切りモード")]
	ATTS_D_SPL_KEISEN = 0x0080,
	[EnumDisplayName("すべて有効")]
	ATTS_D_SPL_ALL = 0x00FF
}


public enum LangParameterSign : int
{
	[EnumDisplayName("記号読みモード無効（デフォルト）")]
	ATTS_D_MODE_SIGN_OFF = 0x0001,
	[EnumDisplayName("記号読みモード有効")]
	ATTS_D_MODE_SIGN_ON = 0x0002
}

/// <summary>
/// Unlike the other mode enums, this one starts at 0, so default(LangParameterTextCommand) is OFF.
/// </summary>
public enum LangParameterTextCommand:int
{
	[EnumDisplayName("文書テキストコマンドモード無効")]
	ATTS_D_MODE_TEXTCMD_OFF = 0x0000,
	[EnumDisplayName("文書テキストコマンドモード有効（デフォルト）")]
	ATTS_D_MODE_TEXTCMD_ON = 0x0001
}

public enum LangPrameterKind:int
{
	ATTS_D_MODE_NUMERIC = 0x0001,
	ATTS_D_MODE_SIGN = 0x0002,
	ATTS_D_MODE_PARSE = 0x0003,
	ATTS_D_MODE_TEXTCOMMAND = 0x0004,
	ATTS_D_MODE_OUTCHAR_WIDTH = 0x0005
}

/// <summary>
/// Both values are nonzero, so 0 is not a valid PCM type.
/// </summary>
public enum PcmType
{
	[EnumDisplayName("16bit Linear PCM")]
	ATTS_D_PCM_TYEP_16LINEAR = 0x0001,
	[EnumDisplayName("8bit MuLaw PCM")]
	ATTS_D_PCM_TYPE_08MULAW = 0x0002
}

/// <summary>
/// No values are given, so members count from 0 in declaration order: A is 0 and UNKNOWN is 55.
/// Inserting or reordering a member shifts every later value.
/// </summary>
public enum Phone
{
	ATTS_D_PHONE_A,
	ATTS_D_PHONE_I,
	ATTS_D_PHONE_U,
	ATTS_D_PHONE_E,
	ATTS_D_PHONE_O,
	ATTS_D_PHONE_i,
	ATTS_D_PHONE_u,
	ATTS_D_PHONE_r,
	ATTS_D_PHONE_rY,
	ATTS_D_PHONE_w,
	ATTS_D_PHONE_y,
	ATTS_D_PHONE_n,
	ATTS_D_PHONE_nY,
	ATTS_D_PHONE_m,
	ATTS_D_PHONE_mY,
	ATTS_D_PHONE_x,
	ATTS_D_PHONE_xY,
	ATTS_D_PHONE_z,
	ATTS_D_PHONE_j,
	ATTS_D_PHONE_b,
	ATTS_D_PHONE_bY,
	ATTS_D_PHONE_d,
	ATTS_D_PHONE_dY,
	ATTS_D_PHONE_g,
	ATTS_D_PHONE_gY,
	ATTS_D_PHONE_f,
	ATTS_D_PHONE_fY,
	ATTS_D_PHONE_kY,
	ATTS_D_PHONE_t,
	ATTS_D_PHONE_pY,
	ATTS_D_PHONE_h,
	ATTS_D_PHONE_s,
	ATTS_D_PHONE_sH,
	ATTS_D_PHONE_cH,
	ATTS_D_PHONE_tS,
	ATTS_D_PHONE_k,
	ATTS_D_PHONE_p,
	ATTS_D_PHONE_N,
	ATTS_D_PHONE_q,
	ATTS_D_PHONE_CON,
	ATTS_D_PHONE_Q,
	ATTS_D_PHONE_AT0,
	ATTS_D_PHONE_AT1,
	ATTS_D_PHONE_WT0,
	ATTS_D_PHONE_WT1,
	ATTS_D_PHONE_ST0,
	ATTS_D_PHONE_ST1,
	ATTS_D_PHONE_PH0,
	ATTS_D_PHONE_PH1,
	ATTS_D_PHONE_BP0,
	ATTS_D_PHONE_BP1,
	ATTS_D_PHONE_BP2,
	ATTS_D_PHONE_BP3,
	ATTS_D_PHONE_TK,
	ATTS_D_PHONE_QQ,
	ATTS_D_PHONE_UNKNOWN
}

/// <summary>
/// With Pack = 1 and two 4-byte ints, the native layout is 8 bytes: voiceType at offset 0 and
/// sampleFreq at offset 4. The field order must stay as written.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct TATTSWaveDictionaryParameter
{
	[MarshalAs(UnmanagedType.I4)]
	public int voiceType;
	[MarshalAs(UnmanagedType.I4)]
	public int sampleFreq;
}

/// <summary>
/// The values run contiguously from 0 to 16, and FIND_ALL takes 0.
/// </summary>
public enum UserDicWordKind : uint
{
	ATTS_D_POS_FIND_ALL      =  0 ,
	ATTS_D_POS_MEI_SI        =  1 ,
	ATTS_D_POS_SEI           =  2 ,
	ATTS_D_POS_MEI           =  3 ,
	ATTS_D_POS_KOYU_MEISI    =  4 ,
	ATTS_D_POS_CHIMEI        =  5 ,
	ATTS_D_POS_SAHEN_MEISI   =  6 ,
	ATTS_D_POS_FUKU_SI       =  7 ,
	ATTS_D_POS_RENTAI_SI     =  8 ,
	ATTS_D_POS_SETUZOKU_SI   =  9 ,
	ATTS_D_POS_KANDOU_SI     = 10 ,
	ATTS_D_POS_GODAN_DOUSI   = 11 ,
	ATTS_D_POS_ICHIDAN_DOUSI = 12 ,
	ATTS_D_POS_SAHEN_DOUSI   = 13 ,
	ATTS_D_POS_KEIYOU_SI     = 14 ,
	ATTS_D_POS_KEIYOU_DOUSI  = 15 ,
    ATTS_D_POS_KIGOU         = 16
}

public enum UserDictonaryKind:int
{
	ATTS_D_USERDIC_KIND_FILE = 0x0001,	/* 辞書（ファイルベース） */
	ATTS_D_USERDIC_KIND_MEMORY = 0x0002	/* 静的用例辞書（オンメモリベース） */
}

/// <summary>
/// The kinds run contiguously from 1 to 8.
/// </summary>
public enum WavePrameterKind:int
{
	ATTS_D_PARAM_SPEED = 0x0001,
	ATTS_D_PARAM_PITCH = 0x0002,
	ATTS_D_PARAM_VOLUME = 0x0003,
	ATTS_D_PARAM_INTONATION = 0x0004,
	ATTS_D_PARAM_TONE = 0x0005,
	ATTS_D_PARAM_EMPHASIS = 0x0006,
	ATTS_D_PARAM_WAVEMAKERATIO = 0x0007,
	ATTS_D_PARAM_SPEED_RATE = 0x0008
}
