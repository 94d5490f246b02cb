/*
 * Shared numeric and string constants: buffer lengths for request and setting codes, count and
 * validity limits with their special values, a run of command identifiers, header and data sizes,
 * factory index selectors, card-making modes and a date range. Being const, the values are
 * compiled into any code that reads them.
 */
namespace LockSDK.Api.Consts;

public class DefinesNConst
{
    /// <summary>
    /// REQUEST_CODE_LEN and SETTING_CODE_LEN are distinct lengths (272 and 144), so each kind of
    /// code needs its own buffer size.
    /// </summary>
    public const int REQUEST_CODE_LEN = 272;
    public const int SETTING_CODE_LEN = 144;
    public const int MAX_FACTORY_CNT = 20;
    public const uint MAX_ROOM_CNT = 6000;
    public const uint ROOM_CNT_SPECIAL_VALUE = 65263;
    public const uint MAX_CARD_CNT = 29000;
    /// <summary>
    /// CARD_CNT_SPECIAL_VALUE, MAX_VALIDITY and VALIDITY_SPECIAL_VALUE share one value, so a
    /// comparison against any of them also matches the other two.
    /// </summary>
    public const uint CARD_CNT_SPECIAL_VALUE = 4278120431u;
    public const uint MAX_VALIDITY = 4278120431u;
    public const uint VALIDITY_SPECIAL_VALUE = 4278120431u;
    /// <summary>
    /// Command identifiers run without gaps from 144 to 170, each one greater than the one before,
    /// giving 27 codes.
    /// </summary>
    public const int GET_REQUEST_CODE = 144;
    public const int SET_SETTING_CODE = 145;
    public const int CHECK_REGISTER = 146;
    public const int SET_FACTORY_INFO = 147;
    public const int GET_FACTORY_INFO = 148;
    public const int SEL_FACTORY_INFO = 149;
    public const int SET_PROJECT_CODE = 150;
    public const int GET_PROJECT_CODE = 151;
    public const int SET_CLIENT_INFO = 152;
    public const int GET_CLIENT_INFO = 153;
    public const int SET_ENCRYPT_SEED = 154;
    public const int GET_ENCRYPT_SEED = 155;
    public const int WRITE_ALL_CARD_DATA = 156;
    public const int GET_RANDOM = 157;
    public const int CMD_CARD_INIT = 158;
    public const int CMD_CARD_RECOVARY = 159;
    public const int CMD_MAKE_CLIENT_CARD = 160;
    public const int CMD_READ_CLIENT_CARD = 161;
    public const int CMD_GET_OTHER_INFO = 162;
    public const int CMD_GET_RC500_KEYS = 163;
    public const int CMD_SET_TIME_DIFF = 164;
    public const int CMD_GET_ENCODER_INFO = 165;
    public const int CMD_MODIFY_OPERATOR_PSW = 166;
    public const int CMD_SET_CUR_ALLOWED_CNT = 167;
    public const int CMD_GET_SHIP_REQUEST_CODE = 168;
    public const int CMD_DECRYPT_REQUEST_CODE = 169;
    public const int CMD_GET_ENCRYPT_CNT_SETTING_CODE = 170;
    /// <summary>
    /// CMD_HEAD_LEN plus CMD_DAT_LEN gives 12 + 52 = 64.
    /// </summary>
    public const int CMD_HEAD_LEN = 12;
    public const int CMD_DAT_LEN = 52;
    public const int HEAD_LEN2 = 8;
    /// <summary>
    /// Both selectors (255 and 240) exceed MAX_FACTORY_CNT of 20, which keeps them apart from any
    /// index below that limit.
    /// </summary>
    public const int FACTORY_INDEX_ALL = 255;
    public const int FACTORY_INDEX_CUR = 240;
    public const int CLOUD_CARD_NEW = 1;
    public const int CLOUD_CARD_REPLACE = 2;
    public const int FACTORY_TOOL_CARD_NEW = 3;
    /// <summary>
    /// The dates are ISO-style strings, so callers have to parse them before comparing them as
    /// dates.
    /// </summary>
    public const string LockIniDate = "2000-01-01";
    public const string LockEndDate = "2080-01-01";
}
