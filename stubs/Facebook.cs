// Stand-in for the Facebook SDK (the static FB class, its callbacks and its Graph calls).
// Logged out until Login; Login succeeds only for the configured FB.TestUser (none: the login is cancelled).
// FB.API answers "me" and "me/friends" from that user and its Friends; no network is used.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

public delegate void InitDelegate();
public delegate void FacebookDelegate(FBResult result);

public enum HttpMethod { GET }

/// <summary>What a login or Graph call hands its callback: the reply body, or an error (a cancelled login: neither).</summary>
public class FBResult
{
	public string Text = string.Empty;
	public string Error;
}

/// <summary>A Facebook account as the stand-in knows it (the test user and its app friends).</summary>
public class FBUser
{
	public string Id;
	public string Name;
	public string PictureUrl = string.Empty;
	public List<FBUser> Friends = new List<FBUser>();

	public FBUser(string id, string name) { Id = id; Name = name; }
}

public static class FB
{
	/// <summary>The account a login signs in to; set by a test or start program. Null: every login is cancelled.</summary>
	public static FBUser TestUser;

	public static bool IsInitialized { get; private set; }
	public static bool IsLoggedIn { get; private set; }
	public static string UserId { get; private set; } = string.Empty;

	public static void Init(InitDelegate onInitComplete)
	{
		IsInitialized = true;
		if (onInitComplete != null)
			onInitComplete();
	}

	public static void Login(string scope, FacebookDelegate callback)
	{
		FBResult result = new FBResult();
		if (TestUser != null)
		{
			IsLoggedIn = true;
			UserId = TestUser.Id;
		}
		if (callback != null)
			callback(result);
	}

	public static void Logout()
	{
		IsLoggedIn = false;
		UserId = string.Empty;
	}

	/// <summary>Graph call: "/me" or "/me/friends", each with "?fields=...".</summary>
	public static void API(string query, HttpMethod method, FacebookDelegate callback)
	{
		FBResult result = new FBResult();
		if (!IsLoggedIn)
			result.Error = "An active access token must be used to query information about the current user.";
		else if (query.StartsWith("/me/friends"))
			result.Text = JsonSerializer.Serialize(new { data = TestUser.Friends.Select(Describe).ToArray() });
		else
			result.Text = JsonSerializer.Serialize(Describe(TestUser));
		if (callback != null)
			callback(result);
	}

	static object Describe(FBUser user)
	{
		return new { id = user.Id, name = user.Name, picture = new { data = new { url = user.PictureUrl } } };
	}

	/// <summary>Back to a fresh device: not initialised, logged out, no test user.</summary>
	internal static void ResetState()
	{
		Logout();
		IsInitialized = false;
		TestUser = null;
	}
}
