/// <summary>
/// Holds static string identifiers for tutorial and story progress events, grouped by chapter and
/// act. They are plain strings compared by value, so two fields refer to the same event only if
/// their strings are equal, whatever the field names say.
/// </summary>
public class Events
{
	/// <summary>
	/// The tutorial identifiers are kept apart from the chapter ones.
	/// </summary>
	public static string EVENT_ID_TUTORIAL_SCROLL					= "event_tutorial_scroll";
	
	public static string EVENT_ID_TUTORIAL_ITEM_PICKUP				= "event_tutorial_item_pickup";
	public static string EVENT_ID_TUTORIAL_ITEM_SELECT				= "event_tutorial_item_select";
	public static string EVENT_ID_TUTORIAL_ITEM_PLACE				= "event_tutorial_item_place";
	
	public static string EVENT_ID_TUTORIAL_ZOOM						= "event_tutorial_zoom";
	
	public static string EVENT_ID_TUTORIAL_HINT						= "event_tutorial_hint";
	
	
	// chapter 1 - act 1
	public static string EVENT_ID_C1A1_BELL_RUNG					= "event_bell_rung";
	public static string EVENT_ID_C1A1_SUITCASES					= "event_suitcases";
	/// <summary>
	/// This and C1A2_BASEMENT_UNLOCKED share a name pattern but have different strings, so they are
	/// separate events.
	/// </summary>
	public static string EVENT_ID_C1A1_BASEMENT_UNLOCKED			= "event_act1_basement_unlocked";
	public static string EVENT_ID_C1A1_MET_FRED						= "event_c1a1_met_fred";
	
	// chapter 1 - act 2
	public static string EVENT_ID_C1A2_VASE_FILLED					= "event_act2_vase_filled";
	public static string EVENT_ID_C1A2_FIREPLACE					= "event_c1a2_fireplace";
	public static string EVENT_ID_C1A2_STOVE						= "event_c1a2_stove";
	public static string EVENT_ID_C1A2_FLOORBOARDS					= "event_act2_floorboards_complete";
	
	public static string EVENT_ID_C1A2_BASEMENT_UNLOCKED			= "event_puzzle_basementlock_act2_complete";
	public static string EVENT_ID_C1A2_LOCKBOX_UNLOCKED				= "event_basement_lockbox_unlocked";
	public static string EVENT_ID_C1A2_LOCKBOX_OPEN					= "event_basement_lockbox_open";
	
	// chapter 1 - act 3
	public static string EVENT_ID_C1A3_SHED_UNLOCKED				= "event_puzzle_shedlock_act3_complete";
	public static string EVENT_ID_C1A3_PRACTICE_COMPLETE			= "event_puzzle_shoot_practice";
	
	
	// chapter 2 - act 1
	public static string EVENT_ID_C2A1_HOODED_0						= "event_puzzle_hooded0";
	/// <summary>
	/// The hooded puzzle uses three indexed identifiers, 0 to 2, each tracked on its own.
	/// </summary>
	public static string EVENT_ID_C2A1_HOODED_1						= "event_puzzle_hooded1";
	public static string EVENT_ID_C2A1_HOODED_2						= "event_puzzle_hooded2";
	
	public static string EVENT_ID_C2A1_SHOWER_UNBLOCKED				= "event_puzzle_shower_unblocked";
	public static string EVENT_ID_C2A1_MUM_SHOWERING				= "event_puzzle_mum_showering";
	
	public static string EVENT_ID_C2A1_CONNECT4						= "event_puzzle_connect4";
	
	public static string EVENT_ID_C2A1_SUGAR						= "event_puzzle_cooking_sugar";
	public static string EVENT_ID_C2A1_FLOUR						= "event_puzzle_cooking_flour";
	public static string EVENT_ID_C2A1_MIX_COOKED					= "event_puzzle_c2a1_mixcooked";
	
	// chapter 2 - act 2
	public static string EVENT_ID_C2A2_GRANDPA_KEY					= "event_puzzle_grandpa_key";
	public static string EVENT_ID_C2A2_PEGBOARD						= "event_puzzle_pegboard_complete";
	
	public static string EVENT_ID_C2A2_BOOKS_TOP					= "event_puzzle_books_top";
	public static string EVENT_ID_C2A2_BOOKS_BOTTOM					= "event_puzzle_books_bottom";
	public static string EVENT_ID_C2A2_BOOKCASE						= "event_puzzle_c2a2_bookcase";
	
	public static string EVENT_ID_C2A2_CUPBOARD						= "event_puzzle_c2a2_cupboard_complete";
	public static string EVENT_ID_C2A2_CUPBOARD_OPEN				= "event_puzzle_c2a2_cupboard_complete_open";
	
	/// <summary>
	/// Both the C2A2 and C3A2 safe identifiers carry their act in the string, so completing one
	/// never completes the other.
	/// </summary>
	public static string EVENT_ID_C2A2_SAFE							= "event_puzzle_c2a2_safe";
	public static string EVENT_ID_C2A2_SAFE_OPEN					= "event_puzzle_c2a2_safe_open";
	
	// chapter 2 - act 3
	public static string EVENT_ID_C2A3_LOCK_OPEN					= "event_puzzle_c2a3_lock_open";
	public static string EVENT_ID_C2A3_LOCK_WIRES_COMPLETE			= "event_puzzle_c2a3_wires";
	public static string EVENT_ID_C2A3_SHED_LOCK_OPEN				= "event_puzzle_c2a3_shed_lock_open";
	
	
	// chapter 3 - act 1
	public static string EVENT_ID_C3A1_CHEST_OPEN					= "event_puzzle_c3a1_chest_open";
	public static string EVENT_ID_C3A1_CLOTHES_PLACED				= "event_puzzle_c3a1_clothes_placed";
	public static string EVENT_ID_C3A1_FRIDGE_DRAWER_UNLOCKED		= "event_puzzle_c3a1_fridge_unlocked";
	public static string EVENT_ID_C3A1_FRIDGE_DRAWER_OPEN			= "event_puzzle_c3a1_fridge_open";
	public static string EVENT_ID_C3A1_WINDOW_CLEAN					= "event_puzzle_c3a1_window_clean";
	
	// chapter 3 - act 2
	public static string EVENT_ID_C3A2_FUSE_RECEIVED_0				= "event_puzzle_c3a2_fuse_received_0";
	/// <summary>
	/// Four fuse identifiers, 0 to 3, are tracked separately; receiving one fuse does not mark the
	/// others.
	/// </summary>
	public static string EVENT_ID_C3A2_FUSE_RECEIVED_1				= "event_puzzle_c3a2_fuse_received_1";
	public static string EVENT_ID_C3A2_FUSE_RECEIVED_2				= "event_puzzle_c3a2_fuse_received_2";
	public static string EVENT_ID_C3A2_FUSE_RECEIVED_3				= "event_puzzle_c3a2_fuse_received_3";
	public static string EVENT_ID_C3A2_FUSEBOX_UNLOCKED				= "event_puzzle_c3a2_fusebox_unlocked";
	public static string EVENT_ID_C3A2_FUSEBOX_OPEN					= "event_puzzle_c3a2_fusebox_open";
	public static string EVENT_ID_C3A2_FUSEBOX_COMPLETE				= "event_puzzle_c3a2_fusebox_complete";
	public static string EVENT_ID_C3A2_BALL_THROWN					= "event_puzzle_c3a2_ball_thrown";
	public static string EVENT_ID_C3A2_FUSEBOX_CLUE					= "event_puzzle_c3a2_fusebox_clue";
	public static string EVENT_ID_C3A2_DUNCAN_MOVED					= "event_puzzle_c3a2_duncan_moved";
	public static string EVENT_ID_C3A2_SAFE							= "event_puzzle_c3a2_safe";
	public static string EVENT_ID_C3A2_SAFE_OPEN					= "event_puzzle_c3a2_safe_open";
	
	// chapter 3 - act 3
	public static string EVENT_ID_C3A3_TWIGS_MADE					= "event_puzzle_c3a3_twigs_made";
	public static string EVENT_ID_C3A3_TWIGS_USED					= "event_puzzle_c3a3_twigs_used";
	public static string EVENT_ID_C3A3_LUKE_GAME_COMPLETE			= "event_puzzle_c3a3_luke_game_complete";
}
