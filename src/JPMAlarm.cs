/*
 * Stores three notification toggles in PlayerPrefs and schedules local alarms through Alarm,
 * saving each returned id so that the alarm can be cancelled later. The daily reminder is only set
 * up once the seven-day reward period counted from REWARD_START is over. The day-seven reminder
 * only runs inside that period. Each register call first cancels the alarm it saved earlier, so
 * each saved id points at one pending alarm.
 */
using UnityEngine;
using PriveLio;
using System;

public static class JPMAlarm
{
	static int DAILY_ALARM_HOUR = 18;
	
	public static bool ReceiveDaily
	{
		// Missing keys default to 1, so every toggle starts on.
		get{ return (1 == PlayerPrefs.GetInt("ReceiveDaily", 1)); }
		set 
		{ 
			PlayerPrefs.SetInt("ReceiveDaily", (value?1:0)); 
			PlayerPrefs.Save();
		}
	}
	
	public static bool ReceiveSale
	{
		get{ return (1 == PlayerPrefs.GetInt("ReceiveSale", 1)); }
		set 
		{ 
			PlayerPrefs.SetInt("ReceiveSale", (value?1:0)); 
			PlayerPrefs.Save();
		}
	}
	
	public static bool ReceiveNoti
	{
		get{ return (1 == PlayerPrefs.GetInt("ReceiveNoti", 1)); }
		set 
		{ 
			PlayerPrefs.SetInt("ReceiveNoti", (value?1:0)); 
			PlayerPrefs.Save();
		}
	}
	
	public static void RegisterDailyAlarm()
	{
		if( !IsExpiredSevenDaysDailyReward() ) return;
		
		UnregisterDailyAlarm();
		
		string[] _daily_text = { 
			"Yummy! Sweet levels are waiting for you! Play now!", 
			"Tobby and Bell are hungry! Feed them fresh fruits now!", 
			"Elly says : 'Let's hit the road again with me searching for my parents!'", 
			"Come on! It’s FRUITS MANIA TIME !!!", 
			"Did you spin the Lucky Wheel today? Come and try your luck!"
		};
		
		TimeSpan now = DateTime.Now.TimeOfDay;
		// Nothing is scheduled when this is called at or after 18:00.
		if( now.Hours < DAILY_ALARM_HOUR )
		{
			int rand = UnityEngine.Random.Range( 0, _daily_text.Length );

			string title = "Fruits Mania : Elly's travel";
			string message = _daily_text[rand];
			
			// The alarm lands at the alarm hour tomorrow and keeps the current minutes: a call at
			// 09:25 sets 18:25 the next day.
			DateTime alarm_time = DateTime.Now.AddHours( DAILY_ALARM_HOUR - DateTime.Now.Hour ).AddDays(1);
			int alarm_id = Alarm.Register(title, message, alarm_time, false);
			
			PlayerPrefs.SetInt("DailyAlarm", alarm_id);
			PlayerPrefs.Save();
		}
	}
	
	public static void UnregisterDailyAlarm()
	{
		if( PlayerPrefs.HasKey("DailyAlarm") )
		{
			int alarm_id = PlayerPrefs.GetInt("DailyAlarm");
			Alarm.UnRegister( alarm_id );
			
			PlayerPrefs.DeleteKey("DailyAlarm");
			PlayerPrefs.Save();
		}
	}
	
	public static void UnregisterAll()
	{
		Alarm.AllUnRegister();
	}
	
	
	
	
	public static void RegisterDay7RewardAlarm()
	{
		UnregisterDay7RewardAlarm();
		
		string _start_date = PlayerPrefs.GetString( "REWARD_START", "NONE" );
		
		if( _start_date == "NONE" ) return;
		
		TimeSpan pass_time = DateTime.Now - DateTime.Parse( _start_date );
		if( pass_time.Days >= 7 ) return;
		
		DateTime _alarm_time = DateTime.Now.AddDays(1);
		int _index = -1;

		// The first REWARD_ index with no saved value is the next day to claim. If all seven are
		// set, _index stays -1 and no alarm is made.
		for( int i = 0; i < 7; ++i )
		{
			string _param =  PlayerPrefs.GetString( "REWARD_" + i, "NONE" );
			if( _param.Equals( "NONE" ) )
			{
				_index = i;
				break;
			}
		}
		int _reward_count = Day7RewardPopupHandler.GetRewardCount( _index );

		if( _index > -1 )
		{
			string title = "Fruits Mania : Elly's travel";
			string message = string.Empty;
			if( _index == 0 )
			{
				message = string.Format("Get daily reward and collect sweet fruits! It has just started!");
			}
			else if( (7 - _index) == 1 )
			{
				message = string.Format("Get daily reward and collect sweet fruits! It ends today!");
			}
			else
			{
				// The {1} slot takes 7 - _index, so _index 3 reads "Only 4 days left!".
				message = string.Format("Get daily reward and collect sweet fruits! Only {1} days left!", _reward_count, (7 - _index));
			}
			int alarm_id = Alarm.Register(title, message, _alarm_time, false);
			PlayerPrefs.SetInt("Day7RewardAlarm", alarm_id);
			PlayerPrefs.Save();			
		}
		
	}
	
	public static void UnregisterDay7RewardAlarm()
	{
		if( !PlayerPrefs.HasKey("Day7RewardAlarm") ) return;
		
		int alarm_id = PlayerPrefs.GetInt("Day7RewardAlarm");
		Alarm.UnRegister( alarm_id );
		
		PlayerPrefs.DeleteKey("Day7RewardAlarm");
		PlayerPrefs.Save();
	}
	
	
	public static bool IsExpiredSevenDaysDailyReward()
	{
		bool _result = false;
		string _start_date = PlayerPrefs.GetString( "REWARD_START", "NONE" );
		
		if( _start_date == "NONE" ) return false;
		
		TimeSpan pass_time = DateTime.Now - DateTime.Parse( _start_date );
		// Days counts whole days only, so 6 days and 23 hours still reads as not expired.
		if( pass_time.Days >= 7 )
		{
			_result = true;	
		}
		else
		{
			_result = false;
		}
		return _result;
	}
}
