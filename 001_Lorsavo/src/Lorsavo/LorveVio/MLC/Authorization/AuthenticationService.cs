/*
 * Signs the user in with the sign-in service at ProjectSettings.ServiceLocation and keeps the login
 * in SecurePlayerPrefs. Authorize posts the credentials to <location>/auth/login, RenewToken posts
 * the stored token to <location>/auth/renew; either answers with a token whose middle part is the
 * TokenPayload as base64url JSON. A request runs on a worker thread and its one
 * AuthRequestFinishedEvent is raised on the main thread through the Unity dispatcher. A token
 * whose rights lack the read right on the project's experience is not kept (MissingRight); a 401
 * answer is InvalidUserOrPassword; anything else is ServerError.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Lorsavo.LorveVio.Core.Security;
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;

namespace Lorsavo.LorveVio.MLC.Authorization
{
    public class AuthenticationService
    {
        public const string ReadRight = "read";
        public const string TestReleaseRight = "test-release";

        /// <summary>
        /// These are the keys under which the login is kept in SecurePlayerPrefs.
        /// </summary>
        private const string TokenKey = "auth.token";
        private const string UsernameKey = "auth.username";
        private const string ReleaseChannelKey = "auth.release-channel";

        /// <summary>
        /// The Unity provider's dispatcher brings finished requests back from the worker thread.
        /// </summary>
        private readonly IUnityProvider unityProvider;
        private readonly ILorveVioSetup lorveVioSetup;
        /// <summary>
        /// This holds the decoded payload of the stored token, filled lazily by Payload or directly
        /// by a successful Finish; Logout clears it.
        /// </summary>
        private TokenPayload payload;

        public AuthenticationService(IUnityProvider unityProvider, ILorveVioSetup lorveVioSetup)
        {
            this.unityProvider = unityProvider;
            this.lorveVioSetup = lorveVioSetup;
        }

        public event EventHandler<AuthRequestEventArgs> AuthRequestFinishedEvent;

        public string Token { get { return SecurePlayerPrefs.GetString(TokenKey); } }

        public string Username { get { return SecurePlayerPrefs.GetString(UsernameKey); } }

        /// <summary>
        /// This reads Payload, so the first call after a restart decodes the stored token.
        /// </summary>
        public bool IsRoot { get { return Payload != null && Payload.UserRights.IsRoot; } }

        public bool HasTestReleaseRight { get { return HasRight(Payload, TestReleaseRight); } }

        /// <summary>
        /// The channel chosen at the last login; Release until one is chosen.
        /// </summary>
        public ReleaseChannel ReleaseChannel
        {
            get
            {
                var caption = SecurePlayerPrefs.GetString(ReleaseChannelKey);
                // The stored caption is the name of a parsed member (see SetReleaseChannel), so it
                // parses back here.
                return caption == null ? ReleaseChannel.Release : (ReleaseChannel)Enum.Parse(typeof(ReleaseChannel), caption);
            }
        }

        private TokenPayload Payload
        {
            get
            {
                // Decoding happens only while a token is stored; without one, Payload stays null
                // and every rights check returns false.
                if (payload == null && IsLoggedIn())
                {
                    payload = ReadPayload(Token);
                }
                return payload;
            }
        }

        public bool IsLoggedIn()
        {
            return SecurePlayerPrefs.HasKey(TokenKey);
        }

        public void RenewToken()
        {
            // A renewal sends the stored token as bearer with an empty body and stores the stored
            // username again on success.
            Send("renew", null, Token, Username);
        }

        public void Authorize(Credentials credentials)
        {
            // The credentials are serialized by JsonUtility through their serialized fields.
            Send("login", JsonUtility.ToJson(credentials), null, credentials.Username);
        }

        public void Logout()
        {
            // The cache is cleared so that IsRoot and HasTestReleaseRight stop using the old
            // rights; the release channel is kept.
            payload = null;
            SecurePlayerPrefs.DeleteKey(TokenKey);
            SecurePlayerPrefs.DeleteKey(UsernameKey);
            SecurePlayerPrefs.Save();
        }

        public void SetReleaseChannel(string caption)
        {
            // The caption is parsed before anything is stored, so an unknown name throws and
            // leaves the stored channel unchanged.
            var channel = (ReleaseChannel)Enum.Parse(typeof(ReleaseChannel), caption);
            SecurePlayerPrefs.SetString(ReleaseChannelKey, channel.ToString());
            SecurePlayerPrefs.Save();
        }

        /// <summary>
        /// Reads the payload, the middle part of a "header.payload.signature" token.
        /// </summary>
        private static TokenPayload ReadPayload(string token)
        {
            // Base64url is turned into standard base64 by mapping '-' to '+' and '_' to '/'.
            var part = token.Split('.')[1].Replace('-', '+').Replace('_', '/');
            // This restores the '=' padding that base64url drops: a length of 10 becomes (4 - 2) %
            // 4 = 2, giving 12 characters, while a length of 8 gets (4 - 0) % 4 = 0 and stays as
            // is.
            part = part.PadRight(part.Length + (4 - part.Length % 4) % 4, '=');
            return JsonUtility.FromJson<TokenPayload>(Encoding.UTF8.GetString(Convert.FromBase64String(part)));
        }

        private bool HasRight(TokenPayload tokenPayload, string right)
        {
            var settings = lorveVioSetup.ProjectSettings;
            // Rights are checked for the project's own customer and experience, so a token valid
            // for another experience fails here.
            return tokenPayload != null && tokenPayload.UserRights.HasRight(right, settings.CustomerId, settings.ExperienceId);
        }

        private void Send(string path, string body, string token, string username)
        {
            // Trimming the end slash means a location given with or without a trailing '/' yields
            // a single '/' before "auth".
            var url = lorveVioSetup.ProjectSettings.ServiceLocation.TrimEnd('/') + "/auth/" + path;
            // Each call starts its own thread, and each call raises its own
            // AuthRequestFinishedEvent.
            new Thread(() =>
            {
                string newToken = null;
                // The status stays ServerError unless the response is read in full or the server
                // answers 401.
                var status = AuthRequestStatus.ServerError;
                try
                {
                    var request = (HttpWebRequest)WebRequest.Create(url);
                    request.Method = "POST";
                    request.ContentType = "application/json";
                    if (token != null)
                    {
                        request.Headers[HttpRequestHeader.Authorization] = "Bearer " + token;
                    }
                    // A renewal has no body, so it sends an empty one with a content length of 0.
                    var data = Encoding.UTF8.GetBytes(body ?? string.Empty);
                    request.ContentLength = data.Length;
                    using (var stream = request.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                    }
                    using (var response = request.GetResponse())
                    using (var reader = new StreamReader(response.GetResponseStream()))
                    {
                        // The whole response body is taken as the token, trimmed so that a
                        // trailing newline does not end up inside the signature part.
                        newToken = reader.ReadToEnd().Trim();
                    }
                    status = AuthRequestStatus.LoginSuccessful;
                }
                catch (WebException e)
                {
                    var response = e.Response as HttpWebResponse;
                    if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        status = AuthRequestStatus.InvalidUserOrPassword;
                    }
                    else
                    {
                        Debug.LogWarning("Sign-in service: " + e.Message);
                    }
                }
                // Finish and the event handlers run on the main thread, where SecurePlayerPrefs
                // and scene objects are used.
                unityProvider.Dispatcher.Dispatch(() => Finish(status, newToken, username));
            }).Start();
        }

        private void Finish(AuthRequestStatus status, string newToken, string username)
        {
            // Only a request that got an answer is checked further; a 401 or server error goes
            // straight to the event.
            if (status == AuthRequestStatus.LoginSuccessful)
            {
                try
                {
                    var newPayload = ReadPayload(newToken);
                    // A token that lacks the read right is not stored, so any earlier token and
                    // username stay in place.
                    if (HasRight(newPayload, ReadRight))
                    {
                        payload = newPayload;
                        SecurePlayerPrefs.SetString(TokenKey, newToken);
                        SecurePlayerPrefs.SetString(UsernameKey, username);
                        SecurePlayerPrefs.Save();
                    }
                    else
                    {
                        status = AuthRequestStatus.MissingRight;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Sign-in service sent an unreadable token: " + e.Message);
                    status = AuthRequestStatus.ServerError;
                }
            }

            // The handler is copied to a local first, the usual pattern for raising an event.
            var handler = AuthRequestFinishedEvent;
            if (handler != null)
            {
                handler(this, new AuthRequestEventArgs(status));
            }
        }
    }
}
