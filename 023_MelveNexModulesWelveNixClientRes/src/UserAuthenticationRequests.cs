/*
 * Sends login requests to the backend's token endpoints and turns each HTTP reply into a
 * dictionary parsed from the JSON body. As a side effect it sets the user-facing message in
 * NetworkData.LoginResponseMessage. Password login and refresh-token login share one worker and
 * one endpoint; auth-code login uses a parallel worker on a second endpoint. Both workers send
 * form-encoded content taken from NetworkData and post through the shared NetworkData.Client, so a
 * relative endpoint path resolves against that client's BaseAddress. Callers get the parsed body
 * back, or an exception after the message has been set.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net;
using System.Threading.Tasks;
using MelveNex.Core.Data.CustomExceptions;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using MelveNex.Modules.WelveNixClient.Rest.Gate;
using Newtonsoft.Json;
using UnityEngine;

namespace MelveNex.Modules.WelveNixClient.Rest
{
    public static class UserAuthenticationRequests
    {
        /// <summary>
        /// Relative path, so NetworkData.Client must have a BaseAddress set before any call here.
        /// </summary>
        private static string LoginEndPoint =>"/user/v5/login_b2c_license";

        internal static async Task<Dictionary<string, string>> PostUserCredentials()
        {
            // The form fields are whatever NetworkData.LoginContent holds at call time; these
            // wrappers add nothing but the choice of payload.
            return await PostLoginData(NetworkData.LoginContent);
        }

        internal static async Task<Dictionary<string, string>> PostRefreshToken()
        {
            // Uses the same endpoint and status handling as credential login, so an expired
            // refresh token comes back as a 400 and gets the session-expired message.
            return await PostLoginData(NetworkData.RefreshLoginContent);
        }

        private static async Task<Dictionary<string, string>> PostLoginData(IEnumerable<KeyValuePair<string, string>> content)
        {
            // The using declaration disposes the form content when the method exits, after the
            // response has been read or an exception has left the method.
            using var formUrlEncodedContent =
                new FormUrlEncodedContent(content);
            try
            {
                // This flag tells the catch blocks whether a status case has already set
                // LoginResponseMessage, so a specific message is not overwritten by the generic
                // connection or timeout text.
                var userMessageHandled = false;
                var responseDictionary = new Dictionary<string, string>();
                try
                {
                    var response =
                        await NetworkData.Client.PostAsync(LoginEndPoint, formUrlEncodedContent);
                    var responseContent = await response.Content.ReadAsStringAsync();
                    // The body is parsed before the status is checked. A body that is not a flat
                    // JSON object of strings therefore throws a Newtonsoft exception here, which
                    // neither catch handles, and the message stays unchanged.
                    responseDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(responseContent);
                    switch (response.StatusCode)
                    {
                        case HttpStatusCode.BadRequest:
                            // Any other 400 body is treated as a rejected session. The check is a
                            // plain substring test on the raw body, so a field name like
                            // "username" anywhere in the error text selects the credentials
                            // message.
                            if (responseContent.Contains("username") || responseContent.Contains("password"))
                            {
                                NetworkData.LoginResponseMessage = "Invalid username or password.";
                                userMessageHandled = true;
                            }
                            else
                            {
                                NetworkData.LoginResponseMessage = "The session has expired. Please log in again.";
                                userMessageHandled = true;
                            }

                            break;
                        case HttpStatusCode.OK:
                            NetworkData.LoginResponseMessage = "Credentials accepted.";
                            userMessageHandled = true;
                            break;
                        case HttpStatusCode.Gone:
                            NetworkData.LoginResponseMessage = "App requires update before logging in. Updating now.";
                            userMessageHandled = true;
                            // The version is the first space-separated word of error_description
                            // with "v" prefixed. For example, "4.2.0 required" gives "v4.2.0". If
                            // that key is missing, the dictionary lookup throws
                            // KeyNotFoundException instead.
                            throw new AppRequiresUpdateException("v" + responseDictionary["error_description"].Split(" ")[0]);
                        case HttpStatusCode.Forbidden:
                            // The flag is set before the throw, so the HttpRequestException catch
                            // below keeps the reason phrase instead of replacing it.
                            NetworkData.LoginResponseMessage = response.ReasonPhrase;
                            userMessageHandled = true;
                            throw new HttpRequestException(response.ReasonPhrase);
                        default:
                            Debug.LogError($"Weird response Code: {response.StatusCode} - {responseContent}");
                            // The flag is still false on this path, so the catch below sets
                            // "Impossible to establish connection." for any unlisted status such
                            // as 500.
                            throw new HttpRequestException(response.ReasonPhrase);
                    }
                }
                catch (HttpRequestException httpRequestException)
                {
                    Debug.LogError($"Exception Caught. Request To endpoint {LoginEndPoint}.\n Message :{httpRequestException.Message}");
                    Debug.LogException(httpRequestException);
                    if (!userMessageHandled)
                    {
                        NetworkData.LoginResponseMessage = "Impossible to establish connection.";
                    }

                    // Rethrowing with a bare throw keeps the original stack trace. Callers must
                    // handle the exception even though the message is already set.
                    throw;
                }
                catch (TaskCanceledException taskCanceledException)
                {
                    // HttpClient reports a request timeout as TaskCanceledException, which is why
                    // this branch sets the "TimeOut" message.
                    Debug.LogError($"Exception Caught. Request To endpoint {LoginEndPoint}.\n Message :{taskCanceledException.Message}");

                    if (!userMessageHandled)
                    {
                        NetworkData.LoginResponseMessage = "TimeOut";
                    }

                    throw;
                }

                return responseDictionary;
            }
            finally
            {
            }
        }
        
        internal static async Task<Dictionary<string, string>> PostCodeCredentials()
        {
            // Mirrors PostUserCredentials, but sends NetworkData.LoginAuthCodeContent to the
            // auth-code endpoint.
            return await PostAuthCodeData(NetworkData.LoginAuthCodeContent);
        }

        private static string AuthCodeEndPoint => "/user/v2/AuthCode2Token";
        /// <summary>
        /// Same flow as PostLoginData, with two differences. A 410 raises a plain
        /// HttpRequestException carrying the reason phrase. An unlisted status is only logged, so
        /// the parsed body is still returned as if the call succeeded and LoginResponseMessage
        /// keeps its previous value.
        /// </summary>
        private static async Task<Dictionary<string, string>> PostAuthCodeData(IEnumerable<KeyValuePair<string, string>> content)
        {
            using var formUrlEncodedContent =
                new FormUrlEncodedContent(content);
            try
            {
                var userMessageHandled = false;
                var responseDictionary = new Dictionary<string, string>();
                try
                {
                    var response =
                        await NetworkData.Client.PostAsync(AuthCodeEndPoint, formUrlEncodedContent);
                    var responseContent = await response.Content.ReadAsStringAsync();
                    responseDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(responseContent);
                    switch (response.StatusCode)
                    {
                        case HttpStatusCode.BadRequest:
                            if (responseContent.Contains("username") || responseContent.Contains("password"))
                            {
                                NetworkData.LoginResponseMessage = "Invalid Username or Password";
                                userMessageHandled = true;
                            }
                            else
                            {
                                NetworkData.LoginResponseMessage = "The Session has expired. Please Log in again.";
                                userMessageHandled = true;
                            }

                            break;
                        case HttpStatusCode.OK:
                            NetworkData.LoginResponseMessage = "Credentials Accepted";
                            userMessageHandled = true;
                            break;
                        case HttpStatusCode.Gone:
                            NetworkData.LoginResponseMessage = response.ReasonPhrase;
                            userMessageHandled = true;
                            throw new HttpRequestException(response.ReasonPhrase);
                        case HttpStatusCode.Forbidden:
                            NetworkData.LoginResponseMessage = response.ReasonPhrase;
                            userMessageHandled = true;
                            throw new HttpRequestException(response.ReasonPhrase);
                        default:
                            Debug.LogError($"Weird response Code: {response.StatusCode} - {responseContent}");
                            // No exception on this path, so execution falls through to return
                            // responseDictionary.
                            break;
                    }
                }
                catch (HttpRequestException httpRequestException)
                {
                    Debug.LogError($"Exception Caught. Request To endpoint {AuthCodeEndPoint}.\n Message :{httpRequestException.Message}");
                    Debug.LogException(httpRequestException);
                    if (!userMessageHandled)
                    {
                        NetworkData.LoginResponseMessage = "Impossible to establish connection.";
                    }

                    throw;
                }
                catch (TaskCanceledException taskCanceledException)
                {
                    Debug.LogError($"Exception Caught. Request To endpoint {AuthCodeEndPoint}.\n Message :{taskCanceledException.Message}");

                    if (!userMessageHandled)
                    {
                        NetworkData.LoginResponseMessage = "TimeOut";
                    }

                    throw;
                }

                return responseDictionary;
            }
            finally
            {
            }
        }
    }
}
