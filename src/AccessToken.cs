/*
 * Keeps the battle server token with its UTC expiry and round-trips both through a storage
 * dictionary, the expiry as DateTime ticks.
 */
using System;
using System.Collections.Generic;
using IXBERO.Storage;

/// <summary>
/// The battle server's access token; an empty one has expired.
/// </summary>
public class AccessToken : IStorable
{
	public string Token { get; private set; }
	public DateTime Expires { get; private set; }

	public AccessToken()
	{
	}

	public AccessToken(string token, DateTime expires)
	{
		Token = token;
		Expires = expires;
	}

	public bool hasExpired
	{
		// An expiry equal to the current UTC time already counts as expired.
		get { return Expires <= DateTime.UtcNow; }
	}

	public void FromStorage(IDictionary<string, object> dict)
	{
		Token = (string)dict["token"];
		// Ticks are restored as UTC, the clock hasExpired compares against.
		Expires = new DateTime((long)dict["expires"], DateTimeKind.Utc);
	}

	public IDictionary<string, object> ToStorage()
	{
		return new Dictionary<string, object> { { "token", Token }, { "expires", Expires.Ticks } };
	}
}
