/*
 * Holds the single shared HttpClient and the login state used to talk to the backend. The static
 * constructor sets the client up once: cache-control headers, a timeout of NetworkSettings.Timeout
 * seconds, a base address through the Host setter, and app version and build platform headers.
 * Each of the three form-content properties builds a new list on every read, so set UserName and
 * Password, AuthCode or RefreshToken before reading the matching content. Assigning AccessToken
 * also makes it the client's Bearer authorization header, so every later request carries it.
 */
using MelveNex.Core.Data;
using MelveNex.Core.Data.Settings;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using UnityEngine;

namespace MelveNex.Core.GlobalAppState
{
  public static class NetworkData
  {
    /// <summary>
    /// Every request shares this client's default headers, so any change to them applies to all
    /// later requests.
    /// </summary>
    public static readonly HttpClient Client;
    public static string UserName = "";
    public static string Password = "";
    public static string RefreshToken = "";
    public static int AuthTokenValidForSeconds;
    public static string AuthCode = "";

    /// <summary>
    /// Reads AuthCode at the moment of access, so a value set after the list is built is not
    /// included.
    /// </summary>
    public static IEnumerable<KeyValuePair<string, string>> LoginAuthCodeContent => new List<KeyValuePair<string, string>>()
    {
      new KeyValuePair<string, string>("client_id", "YOUR_AUTH_CODE_CLIENT_ID"),
      new KeyValuePair<string, string>("scope", "openid YOUR_AUTH_CODE_CLIENT_ID offline_access"),
      new KeyValuePair<string, string>("response_type", "token"),
      new KeyValuePair<string, string>("grant_type", "authorization_code"),
      new KeyValuePair<string, string>("code", AuthCode)
    };
    public static IEnumerable<KeyValuePair<string, string>> LoginContent => new List<KeyValuePair<string, string>>()
    {
      new KeyValuePair<string, string>("client_id", "YOUR_LOGIN_CLIENT_ID"),
      new KeyValuePair<string, string>("scope", "openid YOUR_LOGIN_CLIENT_ID offline_access"),
      new KeyValuePair<string, string>("grant_type", "password"),
      new KeyValuePair<string, string>("response_type", "id_token"),
      new KeyValuePair<string, string>("username", UserName),
      new KeyValuePair<string, string>("password", Password)
    };
    /// <summary>
    /// Uses the refresh_token grant and reads RefreshToken at the moment of access.
    /// </summary>
    public static IEnumerable<KeyValuePair<string, string>> RefreshLoginContent => new List<KeyValuePair<string, string>>()
    {
      new KeyValuePair<string, string>("client_id", "YOUR_LOGIN_CLIENT_ID"),
      new KeyValuePair<string, string>("scope", "openid YOUR_LOGIN_CLIENT_ID offline_access"),
      new KeyValuePair<string, string>("grant_type", "refresh_token"),
      new KeyValuePair<string, string>("response_type", "id_token"),
      new KeyValuePair<string, string>("refresh_token", RefreshToken)
    };

    private static Uri _host;
    public static string Host
    {
      get => _host.Host;
      set
      {
        // The Uri constructor throws UriFormatException for a value that is not an absolute URI,
        // such as a bare host name without a scheme.
        _host = new(value);
        // HttpClient rejects BaseAddress changes once it has sent a request, so this setter only
        // works before the first request.
        Client.BaseAddress = _host;
      }
    }
    private static string _accessToken;
    public static string AccessToken
    {
      get => _accessToken;
      set
      {
        Client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", value);
        _accessToken = value;
      }
    }
    public static string IdToken { get; set; }
    public static string LoginResponseMessage;

    /// <summary>
    /// Built from the host name alone and always https, so a port or path given to Host is lost
    /// here.
    /// </summary>
    public static string Uri => $"https://{Host}";

    static NetworkData()
    {
      Client = new();
      Client.DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue()
      {
        MustRevalidate = false,
        ProxyRevalidate = false,
        Public = true,
        MaxAge = TimeSpan.MaxValue,
        SharedMaxAge = TimeSpan.MaxValue,
        MaxStale = true,
        MaxStaleLimit = TimeSpan.MaxValue,
        MinFresh = TimeSpan.Zero,
        OnlyIfCached = false,
        Private = false,
        NoCache = false,
        NoStore = false,
        NoTransform = false,
      };
      Client.Timeout = new(0, 0, NetworkSettings.Timeout);
      // Must come after Client is created, because the Host setter writes Client.BaseAddress.
      Host = "https://backend.example/";
      Client.DefaultRequestHeaders.Add("X-App-Version", AppConfig.AppVersion.ToString());
      Client.DefaultRequestHeaders.Add("X-App-BuildPlatform", AppConfig.BuildPlatform.ToString());
    }

    public static bool ServerConnectionLost { get; set; } = false;
  }
}
