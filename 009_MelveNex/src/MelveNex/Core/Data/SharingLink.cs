/*
 * Holds a sharing link's URL, its expiration and a rendered code texture; only the URL and the
 * expiration seconds are serialized. Each setter stores the new value and raises its own change
 * callback. It returns early when the value is unchanged, so subscribers hear only real changes.
 * The callbacks start as empty delegates, so raising one with no subscribers does not throw.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace MelveNex.Core.Data
{
	[JsonObject(MemberSerialization.OptIn)]
	public class SharingLink
	{
		//This is the url of the sharing link
		[JsonProperty("url")] private string _url = "";
		/// <summary>
		/// Returns the text after the last slash, so ".../links/abc" gives "abc", and an empty URL
		/// gives an empty string.
		/// </summary>
		public string Id => Url.Split("/", StringSplitOptions.None).Last();

		public string Url
		{
			get { return _url; }
			set
			{
				if (value.Equals(_url))
					return;
				
				_url = value;
				OnUrlChanged();
			}
		}

		//By default the sharing link is permanent - with the value of 0 seconds from epoch
		[JsonProperty("expiration")] private ulong _expirationSecondsFromEpoch;

		public ulong ExpirationSecondsFromEpoch
		{
			get { return _expirationSecondsFromEpoch; }
		}

		public int ExpirationDaysFromNow
		{
			get
			{
				if (_expirationSecondsFromEpoch == 0)
					return 0; //the space never expires
				// Counts whole days left, truncated toward zero; an expiration that has already
				// passed gives a negative count.
				return (int) (DateTime.UnixEpoch.AddSeconds(_expirationSecondsFromEpoch) - DateTime.Now).TotalDays;
			}
			set
			{
				if (value.Equals(ExpirationDaysFromNow))
					return;
				
				// Stores now plus the given number of days as seconds since the epoch. Setting the
				// same day count as the current reading does nothing.
				_expirationSecondsFromEpoch = (ulong)(DateTime.Now.AddDays(value) - DateTime.UnixEpoch).TotalSeconds;
				OnExpirationChanged();
			}
		}

		public bool HasExpired
		{
			get { return _expirationSecondsFromEpoch != 0 && DateTime.Now > DateTime.UnixEpoch.AddSeconds(_expirationSecondsFromEpoch); }
		}

		//The texture that will be displayed based on the link and expiration
		private Texture2D _code;
		public Texture2D Code
		{
			get { return _code; }
			set
			{
				// Null is checked first because calling Equals on a null value would throw.
				if (value is null)
				{
					if (_code is null)
						return;
					
					_code = null;
					OnCodeChanged();
					return;
				}
				
				if (value.Equals(_code))
					return;
				
				_code = value;
				OnCodeChanged();
			}
		}

		public Action OnUrlChanged = delegate { };

		public Action OnExpirationChanged = delegate { };

		public Action OnCodeChanged = delegate { };

		public SharingLink()
		{
			if (ExpirationSecondsFromEpoch > 0)
			{
				ExpirationDaysFromNow = (int)(DateTime.UnixEpoch.AddSeconds(ExpirationSecondsFromEpoch) - DateTime.Now).TotalDays;
			}
		}
	}
}
