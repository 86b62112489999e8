/*
 * Talks to a pattern-recognition server over HTTP to get server info, the supported country and
 * language list, and recognition results for an uploaded PNG. Each public method returns a promise
 * whose executor resolves an IUnityProvider from the IoC container to run the DownloaderAsync
 * coroutine, so that provider must be registered before any call. DownloaderAsync rejects on
 * request errors and otherwise hands the raw body to a per-call callback. That callback treats
 * error-looking bodies as ErrorPaket and rejects with PatRecApiException, or else parses the body
 * with JsonUtility into the result types declared here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.PatRec
{
    /// <summary>
    /// Shape of the server's error body: statusCode becomes the exception's ErrorCode and error
    /// becomes its message.
    /// </summary>
    public class ErrorPaket
    {
        public string statusCode;
        public string error;
    }

    public class InfoPaket
    {
        public string minAppVersion;
        public string upgradeURL;
    }

    /// <summary>
    /// Marked serializable because JsonUtility fills array elements of a custom type only when that
    /// type carries the attribute; this type arrives as elements of BoxCountryLanguagePaket.value.
    /// </summary>
    [Serializable]
    public class CountryLanguagePaket
    {
        public string display;
        public string language;
        public string country;
        public string culture;
        public string region;
        public string[] usecases;
    }

    /// <summary>
    /// Wrapper whose single field name matches the key that GetCountriesLanguages wraps around the
    /// bare array body.
    /// </summary>
    public class BoxCountryLanguagePaket
    {
        public CountryLanguagePaket[] value;
    }

    public class PatRecApiException : Exception
    {
        public readonly string ErrorCode;
        public PatRecApiException(string message, string errorCode) : base(message)
        {
            ErrorCode = errorCode;
        }
    }

    /// <summary>
    /// Serializable for the same reason as CountryLanguagePaket: it is read as elements of
    /// RecognitionPaket.results.
    /// </summary>
    [Serializable]
    public class RecognitionResult
    {
        public string recotype;
        public string linktype;
        public string url;
        public string previewUrl;
        public string description;
        public int quality;

        public override string ToString()
        {
            return String.Format("[RecognitionResult Recotype={0}, Linktype={1}, Url={2}, PreviewUrl={3}, Description={4}, Quality={5}]", recotype, linktype, url, previewUrl, description, quality);
        }
    }

    public class RecognitionPaket
    {
        public RecognitionResult[] results;
    }

    /// <summary>
    /// Every field is optional: AddOption leaves a null field out of the form, while an empty
    /// string is still sent.
    /// </summary>
    public class RecognitionOptions
    {
        public string usecase;
        public string country;
        public string lang;
        public string phase;
        public string assettype;
        public string ocr;
        public string barcode;
        public string imageOcrIn;
        public string imageOcrOut;
        public string debuginfo;
    }
    
    public class PatRecApi
    {
        private const string APIKey = "YOUR_API_SECRET";
        
        public static IPromise<InfoPaket> GetServerInfo(string basePath)
        {
            return Promise<InfoPaket>.Create((resolve, reject) =>
            {
                IUnityProvider unityProvider;
                // When resolution fails the promise rejects at once, before any request is made.
                if (!IoCContainer.Instance.TryResolve(out unityProvider))
                {
                    reject(new Exception("could not resolve projectsetup"));
                    return;
                }
               
                var headers = new Dictionary<string, string>();
                headers["Accept"] = "application/json";
                headers["x-api-secret"] = APIKey;
                // A null post body makes this a GET request with the given headers.
                var www = new WWW(basePath + "/api/info", null, headers);

                unityProvider.StartCoroutine(DownloaderAsync(www, data =>
                {
                    // Here a failure is recognised only by the quoted key error, and the match is
                    // case-sensitive.
                    if (data.Contains("\"error\""))
                    {
                        var error = JsonUtility.FromJson<ErrorPaket>(data);
                        reject(new PatRecApiException(error.error, error.statusCode));
                    }
                    else
                    {
                        var info = JsonUtility.FromJson<InfoPaket>(data);
                        resolve(info);
                    }
                }, reject));
            });
        }

        public static IPromise<CountryLanguagePaket[]> GetCountriesLanguages(string basePath, string usecase = null)
        {
            return Promise<CountryLanguagePaket[]>.Create(
                (resolve, reject) =>
                {
                    IUnityProvider unityProvider;
                    if (!IoCContainer.Instance.TryResolve(out unityProvider))
                    {
                        reject(new Exception("could not resolve projectsetup"));
                        return;
                    }

                    var headers = new Dictionary<string, string>();
                    headers["Accept"] = "application/json";
                    // Without a usecase no usecase header is sent at all.
                    if (usecase != null)
                    {
                        headers["usecase"] = usecase;
                    }
                    headers["x-api-secret"] = APIKey;
                    var www = new WWW(basePath + "/api/ctrylng", null, headers);

                    unityProvider.StartCoroutine(DownloaderAsync(www, data =>
                    {
                        // Unlike GetServerInfo, this match ignores case and hits the word anywhere
                        // in the body, not only as a key.
                        if (data.ToLower().Contains("error"))
                        {
                            var error = JsonUtility.FromJson<ErrorPaket>(data);
                            reject(new PatRecApiException(error.error, error.statusCode));
                        }
                        else
                        {
                            // For example, [{"country":"US"}] becomes
                            // {"value":[{"country":"US"}]}, which matches the value field of the
                            // wrapper.
                            data = "{\"value\":" + data + "}";
                            var boxResult = JsonUtility.FromJson<BoxCountryLanguagePaket>(data);  // data is array neither object, so cannot use FromJson directly (unity only supports objects there)
                            resolve(boxResult.value);
                        }
                    }, reject));
                });
        }

        public static IPromise<RecognitionPaket> DoRecognition(string basePath, byte[] image, RecognitionOptions options)
        {
            return Promise<RecognitionPaket>.Create(
                (resolve, reject) =>
                {
                    IUnityProvider unityProvider;
                    if (!IoCContainer.Instance.TryResolve(out unityProvider))
                    {
                        reject(new Exception("could not resolve projectsetup"));
                        return;
                    }
               
                    var form = new WWWForm();
                    form.AddBinaryData("searchimage", image, "image.png", "image/png");  // use content type and file name in order that server can transcode
                    AddOption(form, "usecase", options.usecase);
                    AddOption(form, "country", options.country);
                    AddOption(form, "lang", options.lang);
                    AddOption(form, "phase", options.phase);
                    AddOption(form, "assettype", options.assettype);
                    AddOption(form, "ocr", options.ocr);
                    AddOption(form, "barcode", options.barcode);
                    AddOption(form, "imageOcrIn", options.imageOcrIn);
                    AddOption(form, "imageOcrOut", options.imageOcrOut);
                    AddOption(form, "debuginfo", options.debuginfo);

                    // Starts from the form's own headers so the multipart content type that
                    // matches form.data is kept, then adds Accept and the secret header.
                    var headers = form.headers;
                    headers["Accept"] = "application/json";
                    headers["x-api-secret"] = APIKey;
                    // Passing form.data as the body makes this a POST.
                    var www = new WWW(basePath + "/api/recognition", form.data, headers);

                    unityProvider.StartCoroutine(DownloaderAsync(www, data =>
                    {
                        // Same quoted-key match as in GetServerInfo, as a recognised text or
                        // description may hold the word error.
                        if (data.Contains("\"error\""))
                        {
                            var error = JsonUtility.FromJson<ErrorPaket>(data);
                            reject(new PatRecApiException(error.error, error.statusCode));
                        }
                        else
                        {
                            var info = JsonUtility.FromJson<RecognitionPaket>(data);
                            resolve(info);
                        }
                    }, reject));
                });
        }

        /// <summary>
        /// Skips null values so the server only receives the options that were set.
        /// </summary>
        private static void AddOption(WWWForm form, string key, string value)
        {
            if (value != null)
                form.AddField(key, value);
        }
        
        /// <summary>
        /// Waits for the request to finish, then calls exactly one of the two delegates; the
        /// resolve delegate here is each method's parsing callback, not the promise's own resolve.
        /// </summary>
        static IEnumerator DownloaderAsync(WWW w, ResolveDelegate<string> resolve, RejectDelegate reject) 
        {
            yield return w;
            
            // When WWW reports an error, the promise rejects with that text and the body is never
            // parsed.
            if (!String.IsNullOrEmpty(w.error)) 
            {
                reject(new Exception(w.error));
            } 
            else 
            {
                resolve(w.text);
            }
        }
    }
}
