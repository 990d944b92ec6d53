/*
 * Connects to Google Play games services at startup and, when asked, pushes saved progress to the
 * service before opening its leaderboard or achievements screen. Start registers the connection
 * and manager listeners, then calls connect. Both public show methods run SubmitScores first,
 * which reads PlayerPrefs and sends the stored score along with any achievements that progress has
 * earned. The result handlers mostly log or read back what the service returns.
 */
using UnityEngine;


public class MyLeaderBoard : MonoBehaviour {

	private string LEADERBOARD_ID = "YOUR_LEADERBOARD_ID";


	private string Achievement1="YOUR_ACHIEVEMENT_1_ID";
	private string Achievement2="YOUR_ACHIEVEMENT_2_ID";
	private string Achievement3="YOUR_ACHIEVEMENT_3_ID";
	private string Achievement4="YOUR_ACHIEVEMENT_4_ID";


	private string Achievement5="YOUR_ACHIEVEMENT_5_ID";
	private string Achievement6="YOUR_ACHIEVEMENT_6_ID";
	private string Achievement7="YOUR_ACHIEVEMENT_7_ID";
	private string Achievement8="YOUR_ACHIEVEMENT_8_ID";









	/// <summary>
	/// Listeners are added before connect() so the handlers are already in place when the
	/// connection attempt raises its events.
	/// </summary>
	void Start () {
		GooglePlayConnection.instance.addEventListener ("player_connected", OnPlayerConnected);
		GooglePlayConnection.instance.addEventListener ("player_disconnected", OnPlayerDisconnected);
		GooglePlayConnection.instance.addEventListener ("connection_result_received", OnConnectionResult);
		
		GooglePlayManager.instance.addEventListener("achievement_updated", OnAchivmentUpdated);
		GooglePlayManager.instance.addEventListener("score_submited", OnScoreSubmited);
		
		
		
		
		GooglePlayConnection.instance.connect ();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void Show_LeaderBoard()
	{
		SubmitScores();
		GooglePlayManager.instance.showLeaderBoardById (LEADERBOARD_ID);
	}
	
	public void Show_Achievements()
	{
		SubmitScores();
		GooglePlayManager.instance.showAchivmentsUI ();
	}
	
	private void SubmitScores()
	{
		// A missing "LeaderBoardScores" key submits 0.
		GooglePlayManager.instance.submitScoreById (LEADERBOARD_ID, PlayerPrefs.GetInt ("LeaderBoardScores", 0));

		// These three counter-based achievements are reported on every call once their counter
		// reaches 5 or more. The counters are never reset here, so the same report repeats each
		// time a screen is opened.
		if(PlayerPrefs.GetInt("Games",0)>4){
			GooglePlayManager.instance.reportAchievementById(Achievement8);
		}
		if(PlayerPrefs.GetInt("Freezers",0)>4){
			GooglePlayManager.instance.reportAchievementById(Achievement7);
		}
		if(PlayerPrefs.GetInt("shields",0)>4){
			GooglePlayManager.instance.reportAchievementById(Achievement6);
		}
		// Flag-based achievements are reported once per setting. For example, if "Achievement5" is
		// 1, it is reported and the flag is set to 0, so the next call skips it until the game
		// sets the flag again.
		if(PlayerPrefs.GetInt("Achievement5",0)>0){
			GooglePlayManager.instance.reportAchievementById(Achievement5);
			PlayerPrefs.SetInt("Achievement5",0);
		}
		if(PlayerPrefs.GetInt("Achievement4",0)>0){
			GooglePlayManager.instance.reportAchievementById(Achievement4);
			PlayerPrefs.SetInt("Achievement4",0);

		}

		if(PlayerPrefs.GetInt("Achievement3",0)>0){
			GooglePlayManager.instance.reportAchievementById(Achievement3);
			PlayerPrefs.SetInt("Achievement3",0);

		}
		if(PlayerPrefs.GetInt("Achievement2",0)>0){
			GooglePlayManager.instance.reportAchievementById(Achievement2);
			PlayerPrefs.SetInt("Achievement2",0);

		}
		if(PlayerPrefs.GetInt("Achievement1",0)>0){
			GooglePlayManager.instance.reportAchievementById(Achievement1);
			PlayerPrefs.SetInt("Achievement1",0);
		}
	}
	
	
	/// <summary>
	/// Removes itself before doing anything else, so each registration handles a single load. On
	/// success it logs every cached achievement's fields.
	/// </summary>
	private void OnAchivmentsLoaded(CEvent e) {
		GooglePlayManager.instance.removeEventListener ("achievements_loaded", OnAchivmentsLoaded);
		
		GooglePlayResult result = e.data as GooglePlayResult;
		
		if (result.isSuccess) {
			
			foreach(string aid in GooglePlayManager.instance.achievements.Keys) {
				GPAchievement ach = GooglePlayManager.instance.GetAchievementd(aid);
				
				Debug.Log(ach.id);
				Debug.Log(ach.name);
				Debug.Log(ach.description);
				
				Debug.Log(ach.type);
				Debug.Log(ach.state);
				
				Debug.Log(ach.currentSteps);
				Debug.Log(ach.totalSteps);
			}
		}
	}
	

	private void OnAchivmentUpdated(CEvent e) {
		GooglePlayResult result = e.data as GooglePlayResult;
	}
	

	
	/// <summary>
	/// Removes itself first, like the achievements handler, and on success reads back the cached
	/// leaderboard for LEADERBOARD_ID.
	/// </summary>
	private void OnLeaderBoardsLoaded(CEvent e) {
		GooglePlayManager.instance.removeEventListener ("leaderboards_loeaded", OnLeaderBoardsLoaded);
		
		GooglePlayResult result = e.data as GooglePlayResult;
		
		
		
		if (result.isSuccess) {
			
			GPLeaderBoard lb =  GooglePlayManager.instance.GetLeaderBoard(LEADERBOARD_ID);
		}
	}
	
	private void OnScoreSubmited(CEvent e) {
		GooglePlayResult result = e.data as GooglePlayResult;
	}
	


	
	private void OnPlayerDisconnected() {
	}
	
	
	
	private void OnPlayerConnected() {
	}
	
	
	
	/// <summary>
	/// Only logs the connection result code. Nothing else reacts to a failed connection.
	/// </summary>
	private void OnConnectionResult(CEvent e) {	
		GooglePlayConnectionResult result = e.data as GooglePlayConnectionResult;
		
		Debug.Log( result.code.ToString());
		
	}

}
