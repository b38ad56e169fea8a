/*
 * Gathers string constants that callers use as localization keys instead of retyping the key text.
 * Most values equal their constant name, but several do not, and two hold literal display text
 * rather than a key: an SMS template with a {0} placeholder for string.Format, and the network
 * error message. Because the members are const, their values are compiled into the calling code,
 * so changing a value means rebuilding every assembly that uses it.
 */
using UnityEngine;

public class LocalizationConsts
{
	public const string TEXT_ASSISTANCE_NEEDED = "TEXT_ASSISTANCE_NEEDED";
	/// <summary>
	/// Here and on the next two lines the value differs from the constant name, so the localization
	/// data must contain the value, not the name.
	/// </summary>
	public const string TEXT_REGISTER = "REGISTER";
	public const string TEXT_SUBSCRIBE = "SUBSCRIBE";
	/// <summary>
	/// The value contains a space, so a matching key must contain the same space.
	/// </summary>
	public const string TEXT_MANAGE_SUBSCRIPTION = "MANAGE SUBSCRIPTION";
	
	public const string TEXT_SUBSCRIPTION_MORE_INFO = "TEXT_SUBSCRIPTION_MORE_INFO";
	public const string TEXT_SUBSCRIPTION_EXPIRED_WARNING = "TEXT_SUBSCRIPTION_EXPIRED_WARNING";
	public const string TEXT_SUBSCRIPTION_RENEWAL_REQUEST = "TEXT_SUBSCRIPTION_RENEWAL_REQUEST";

	public const string TEXT_SUBSCRIPTION_STATE_TRIAL = "TEXT_SUBSCRIPTION_STATE_TRIAL";
	public const string TEXT_SUBSCRIPTION_STATE_RENEWAL = "TEXT_SUBSCRIPTION_STATE_RENEWAL";
	public const string TEXT_SUBSCRIPTION_STATE_EXPIRED = "TEXT_SUBSCRIPTION_STATE_EXPIRED";
	public const string TEXT_SUBSCRIPTION_STATE_UNKNOWN = "TEXT_SUBSCRIPTION_STATE_UNKNOWN";
	/// <summary>
	/// These two keys differ only by DAYS versus DAY; the caller chooses which one to use.
	/// </summary>
	public const string TEXT_SUBSCRIPTION_DAYS_REMAINING = "TEXT_SUBSCRIPTION_DAYS_REMAINING";
	public const string TEXT_SUBSCRIPTION_DAY_REMAINING = "TEXT_SUBSCRIPTION_DAY_REMAINING";
	
	/// <summary>
	/// Header keys are kept separate from the popup message keys further down, so a popup can use
	/// one of each.
	/// </summary>
	public const string TEXT_HEADER_PURCHASE_ERROR = "TEXT_HEADER_PURCHASE_ERROR";
	public const string TEXT_HEADER_ERROR = "TEXT_HEADER_ERROR";
	public const string TEXT_HEADER_RESTORE = "TEXT_HEADER_RESTORE";
	public const string TEXT_HEADER_INVALID_MOBILE_NUMBER = "TEXT_HEADER_INVALID_MOBILE_NUMBER";
	public const string TEXT_HEADER_INCORRECT_OTP= "TEXT_HEADER_INCORRECT_OTP";
	
	public const string TEXT_PLACEHOLDER_ENTER_MOBILE_NUMBER = "TEXT_PLACEHOLDER_ENTER_MOBILE_NUMBER";
	public const string TEXT_PLACEHOLDER_ENTER_OTP= "TEXT_PLACEHOLDER_ENTER_OTP";
	
	public const string TEXT_POPUP_MSG_SUBSCRIPTION_RESTORED = "TEXT_POPUP_MSG_SUBSCRIPTION_RESTORED";
	public const string TEXT_POPUP_MSG_SUBSCRIPTION_RESTORE_FAILED = "TEXT_POPUP_MSG_SUBSCRIPTION_RESTORE_FAILED";
	
	// purchasing
	public const string TEXT_POPUP_MSG_CONNECTION_FAILED_APP_STORE = "TEXT_POPUP_MSG_CONNECTION_FAILED_APP_STORE";
	public const string TEXT_POPUP_MSG_PURCHASE_FAILED = "TEXT_POPUP_MSG_PURCHASE_FAILED";
	public const string TEXT_POPUP_MSG_PAYMENT_FAILED = "TEXT_POPUP_MSG_PAYMENT_FAILED";
	public const string TEXT_POPUP_MSG_ITEM_UNAVAILABLE = "TEXT_POPUP_MSG_ITEM_UNAVAILABLE";
	public const string TEXT_POPUP_MSG_PURCHASE_INCOMPLETE = "TEXT_POPUP_MSG_PURCHASE_INCOMPLETE";
	public const string TEXT_POPUP_MSG_PURCHASE_CANCELLED = "TEXT_POPUP_MSG_PURCHASE_CANCELLED";
	public const string TEXT_POPUP_MSG_INVALID_MOBILE_NUMBER = "TEXT_POPUP_MSG_INVALID_MOBILE_NUMBER";
	public const string TEXT_POPUP_MSG_INVALID_OTP = "TEXT_POPUP_MSG_INVALID_OTP";
	public const string TEXT_POPUP_MSG_SUBSCRIPTION_INFO = "TEXT_POPUP_MSG_SUBSCRIPTION_INFO";
	
	// BUTTON TEXT
	public const string TEXT_OK = "OK";
	public const string TEXT_CANCEL = "CANCEL";
	
	// SMS TEXT
	public const string TEXT_OTP_CHINESE = "【虫虫吃单词】您的验证码是{0}。如非本人操作，请忽略本短信";

	/// <summary>
	/// From here on, values again match their constant names.
	/// </summary>
	public const string TEXT_BOOK_NOT_AVAILABLE = "TEXT_BOOK_NOT_AVAILABLE";
	public const string TEXT_SPEECH_RECOG_NOT_AVAILABLE = "TEXT_SPEECH_RECOG_NOT_AVAILABLE";
	public const string TEXT_SCOREBOARD_NO_SCORES_TO_SHOW = "TEXT_SCOREBOARD_NO_SCORES_TO_SHOW";
	public const string TEXT_INFO_CONTENT_NOT_AVAILABLE = "TEXT_INFO_CONTENT_NOT_AVAILABLE";
	public const string TEXT_INFO_HIDE_AND_SEEK_GAME_LOCKED = "TEXT_INFO_HIDE_AND_SEEK_GAME_LOCKED";
	public const string TEXT_INFO_AR_GAME_LOCKED = "TEXT_INFO_AR_GAME_LOCKED";

	public const string TEXT_SHOW_FEATURE = "TEXT_SHOW_FEATURE";
	public const string PROMOCODE_POPUP_DES="PROMOCODE_POPUP_DES";

	// This is not translation. This word is displayed when network error occurs. 
	public const string NETWORK_ERROR = "Oops! Cannot connect to the internet. Please check your internet connection and try again.";

}
