// Stand-in for the Android native plugin: its event dispatcher (CEvent), Google Play game services
// and in-app billing. There are no game services or store here: connecting to game services
// answers a failed connection, and the scores and achievements sent are recorded. Billing
// connects, answers every purchase unpaid and owns nothing; a test alone may approve purchases.
using System;
using System.Collections.Generic;
using UnityEngine;

public class CEvent
{
	public object data;

	public CEvent(object data)
	{
		this.data = data;
	}
}

public delegate void EventHandlerFunction();
public delegate void DataEventHandlerFunction(CEvent e);

/// <summary>A singleton on its own kept object, made on first use, with listeners by event name.</summary>
public class EventDispatcher<T> : MonoBehaviour where T : EventDispatcher<T>
{
	static T current;
	readonly Dictionary<string, List<Delegate>> listeners = new Dictionary<string, List<Delegate>>();

	public static T instance
	{
		get
		{
			if (!current)
			{
				var go = new GameObject(typeof(T).Name);
				DontDestroyOnLoad(go);
				current = go.AddComponent<T>();
			}
			return current;
		}
	}

	public void addEventListener(string eventName, EventHandlerFunction handler) { Add(eventName, handler); }
	public void addEventListener(string eventName, DataEventHandlerFunction handler) { Add(eventName, handler); }
	public void removeEventListener(string eventName, DataEventHandlerFunction handler) { Remove(eventName, handler); }

	void Add(string eventName, Delegate handler)
	{
		if (!listeners.TryGetValue(eventName, out var list)) listeners[eventName] = list = new List<Delegate>();
		list.Add(handler);
	}

	void Remove(string eventName, Delegate handler)
	{
		if (listeners.TryGetValue(eventName, out var list)) list.Remove(handler);
	}

	protected void dispatch(string eventName, object data)
	{
		if (!listeners.TryGetValue(eventName, out var list)) return;
		foreach (var handler in list.ToArray())
		{
			if (handler is EventHandlerFunction plain) plain();
			else ((DataEventHandlerFunction)handler)(new CEvent(data));
		}
	}
}

public class GooglePlayResult
{
	public bool isSuccess;
}

public enum GP_ConnectionResultCode { SERVICE_MISSING }

public class GooglePlayConnectionResult
{
	public GP_ConnectionResultCode code;
}

public class GPAchievement
{
	public string id, name, description;
	public int type, state, currentSteps, totalSteps;
}

public class GPLeaderBoard
{
	public string id;
}

public class GooglePlayConnection : EventDispatcher<GooglePlayConnection>
{
	public void connect()
	{
		Engine.Record("GooglePlay connect: no game services here");
		dispatch("connection_result_received", new GooglePlayConnectionResult { code = GP_ConnectionResultCode.SERVICE_MISSING });
	}
}

public class GooglePlayManager : EventDispatcher<GooglePlayManager>
{
	public readonly Dictionary<string, GPAchievement> achievements = new Dictionary<string, GPAchievement>();

	public void submitScoreById(string leaderboardId, int score)
	{
		Engine.Record("GooglePlay score " + leaderboardId + " " + score);
		// Every score here, and every achievement below, reports failure. The plugin instead
		// reports Google Play's actual result.
		dispatch("score_submited", new GooglePlayResult { isSuccess = false });
	}

	public void reportAchievementById(string achievementId)
	{
		Engine.Record("GooglePlay achievement " + achievementId);
		dispatch("achievement_updated", new GooglePlayResult { isSuccess = false });
	}

	/// <summary>
	/// Only records the request. The plugin's calls open the Google Play Games leaderboard and
	/// achievements screens, and neither appears here.
	/// </summary>
	public void showLeaderBoardById(string leaderboardId) { Engine.Record("GooglePlay leaderboard " + leaderboardId + ": not shown"); }
	public void showAchivmentsUI() { Engine.Record("GooglePlay achievements: not shown"); }

	public GPAchievement GetAchievementd(string achievementId)
	{
		return achievements.TryGetValue(achievementId, out var a) ? a : null;
	}

	public GPLeaderBoard GetLeaderBoard(string leaderboardId) { return null; }
}

public class GooglePurchaseTemplate
{
	public string SKU;
}

public class BillingResult
{
	public bool isSuccess;
	public string message;
	public GooglePurchaseTemplate purchase;
}

public class AndroidInventory
{
	internal readonly HashSet<string> owned = new HashSet<string>();
	public bool IsProductPurchased(string SKU) { return owned.Contains(SKU); }
}

public class AndroidInAppPurchaseManager : EventDispatcher<AndroidInAppPurchaseManager>
{
	public const string ON_BILLING_SETUP_FINISHED = "on_billing_setup_finished";
	public const string ON_PRODUCT_PURCHASED = "on_product_purchased";

	/// <summary>Whether the store takes payment for a product. Nothing here pays: only a test sets
	/// this.</summary>
	public static Func<string, bool> PaymentAccepted = sku => false;

	public readonly AndroidInventory inventory = new AndroidInventory();

	public void loadStore()
	{
		Engine.Record("Billing connected");
		dispatch(ON_BILLING_SETUP_FINISHED, new BillingResult { isSuccess = true });
	}

	public void purchase(string SKU)
	{
		bool paid = PaymentAccepted(SKU);
		Engine.Record("Billing purchase " + SKU + ": " + (paid ? "paid" : "unpaid"));
		if (paid) inventory.owned.Add(SKU);
		dispatch(ON_PRODUCT_PURCHASED, new BillingResult { isSuccess = paid, message = paid ? "OK" : "unpaid", purchase = new GooglePurchaseTemplate { SKU = SKU } });
	}

	public void consume(string SKU)
	{
		bool owned = inventory.owned.Remove(SKU);
		Engine.Record("Billing consume " + SKU + (owned ? "" : ": not owned"));
	}
}
