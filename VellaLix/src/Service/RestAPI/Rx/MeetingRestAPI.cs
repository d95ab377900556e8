/*
 * Wraps the meeting-related REST endpoints as observables. Each method logs its call, asks the
 * shared `uris` builder for an endpoint, wraps it in an HttpGet, HttpPost or HttpPut with an
 * optional body, and passes that request to one of three base helpers. GetObjectResultObservable
 * deserializes the reply into a type, GetStringResultObservable keeps the raw text, and
 * GetNoDataResultObservable returns only the outcome. Only GetAiUserProfile and FaceSign change
 * the result, using Rx Select, before the caller sees it.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using VellaLix.Module.RestAPI;
using VellaLix.Service.Types;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using VellaLix.Utils.http;
using VellaLix.Utils.Log;
using Newtonsoft.Json;
using HttpUtility = System.Web.HttpUtility;




namespace VellaLix.Service.RestAPI.Rx
{
    public class MeetingRestAPI : RxRestAPI
    {
        /// <summary>
        /// Forwards the URI builder to the base class, and every request below reads its endpoint
        /// from the inherited `uris`.
        /// </summary>
        public MeetingRestAPI(RestUris uris)
            : base(uris)
        {
        }

        public IObservable<RxHttpResult<CallUrlInfoResponse>> GetAnonymousCallUrlInfo(string shareCode)
        {
            Log.Info("GetAnonymousCallUrlInfo:" + shareCode);
		    var url = uris.getAnonymousCallUriInfo(shareCode);
		    var httpGet = new HttpGet(url);
		    return GetObjectResultObservable<CallUrlInfoResponse>(httpGet);

        }

        public IObservable<RxHttpResult<CallUrlInfoResponse>> GetCallUrlInfo(string number,bool isNeedUrlEncode = true, string encoding = "UTF-8")
        {
            // The number is logged only in Base64 form through LogUtil, not as plain text.
            Log.Info("GetCallUrlInfo:" + LogUtil.Base64Log(number));
	        if (isNeedUrlEncode)
	        {
		        // When the encoding name equals EncodingUTF8, the default UrlEncode overload is
		        // used. Any other name goes through Encoding.GetEncoding, which throws for a name
		        // it does not know. For example, "a b" becomes "a+b".
		        number = encoding != EncodingUTF8 ? HttpUtility.UrlEncode(number, System.Text.Encoding.GetEncoding(encoding)) : HttpUtility.UrlEncode(number);
	        }

	        // The second argument to getCallUriInfo is always an empty string here, whatever the
	        // caller passed.
	        var url = uris.getCallUriInfo(number, "");
		    var httpGet = new HttpGet(url);
		    return GetObjectResultObservable<CallUrlInfoResponse>(httpGet);
        }

	    public IObservable<RxHttpResult<CallUrlInfoResponse>> GetCallUrlInfoById(string userId)
	    {
			
		    Log.Info("GetCallUrlInfoById, userId:" + userId);
		    var uri = uris.getCallUriInfoWithUserId(userId);
		    var request = new HttpGet(uri);
		    return GetObjectResultObservable<CallUrlInfoResponse>(request);
	    }

        public IObservable<RxHttpResult<CallUrlInfoResponse>> GetIncomingCallUrlInfo(string callUrl)
        {
            Log.Info("GetIncomingCallUrlInfo:" + callUrl);
		    var url = uris.getIncomingCallUriInfo(callUrl);
		    var httpGet = new HttpGet(url);
		    return GetObjectResultObservable<CallUrlInfoResponse>(httpGet);
        }

        public IObservable<RxHttpResult<SignResponse>> ConfmgmtSign(SignVo vo)
        {
            // The request body is serialized twice, once Base64-encoded for the log and once for
            // the body itself.
            Log.Info("ConfmgmtSign:" + LogUtil.Base64Log(JsonUtil.toJson(vo)));
		    var url = uris.getSoftSignUri();
		    var http = new HttpPost(url);
		    http.setData(JsonUtil.toJson(vo));
		    return GetObjectResultObservable<SignResponse>(http);
        }

        public IObservable<RxHttpResult<CloudMeetingRoom>> GetCloudMeetingConfig(string cloudMeetingNumber)
        {
            Log.Info("GetCloudMeetingConfig,cloudMeetingNumber:" + cloudMeetingNumber);
		    var url = uris.getCloudMettingRoomConfig(cloudMeetingNumber);
		    var request = new HttpGet(url);
		    return GetObjectResultObservable<CloudMeetingRoom>(request);
        }

        public IObservable<RxHttpResult<AiUserInfoResponse>> GetAiUserInfo(int userId)
        {
            Log.Info($"GetAiUserInfo, userIds:{userId}");
            var url = uris.getAiUserInfo();
            HttpPost http = new HttpPost(url);
            // The body is built by hand, so a userId of 42 gives the JSON {"id":42}.
            http.setData("{\"id\":" + userId + "}");
            return GetObjectResultObservable<AiUserInfoResponse>(http);
        }

		public IObservable<RxHttpResult<AiUserProfileResponse>> GetAiUserProfile(int userId, string imageId)
        {
            Log.Info($"GetAiUserProfile, userId:{userId} imageId:{imageId}");
			var url = uris.getAiUserProfile(userId);
			HttpGet http = new HttpGet(url);
			// On success, the caller's userId and imageId are written onto the returned profile,
			// so subscribers receive them together with the server data. Failed results pass
			// through unchanged.
			return GetObjectResultObservable<AiUserProfileResponse>(http)
				.Select(result => 
				{
					if(result.IsNoError())
					{
						result.Data.userId = userId;
						result.Data.imageId = imageId;
					}
					return result;
				});
        }
        
        public IObservable<RxHttpResult<string>> FaceSign(string data, int userId, bool isSilence)
        {
            var url = uris.GetFaceSignUrl();
            Log.Info("FaceSign, uri:" + url.AbsolutePath + ", data:" + data);
            HttpPost http = new HttpPost(url);
            http.setData(data);
            // Only successful replies with a body are rewritten. The reply is expected to be a
            // flat JSON object of string values.
            return GetStringResultObservable(http).Select(result => {
				if(result.IsNoError() && result.Data != null)
				{
					// For a silent sign, the body is replaced with an empty string before parsing,
					// so the server's status is never copied into Data.
					if (isSilence)
                    {
                        Log.Info("FaceSign, silence sign don't invoke callback");
						result.Data = string.Empty;
                    }

                    // If the body parses and has a "status" key, only that value is kept:
                    // {"status":"ok"} gives Data "ok". Otherwise a warning is logged and Data
                    // keeps whatever text it held.
                    var resultJson = JsonUtil.toObject(result.Data, typeof(Dictionary<string, string>)) as Dictionary<string, string>;
                    if (resultJson != null && resultJson.ContainsKey("status"))
                    {
                        result.Data = resultJson["status"];
                    }
                    else
                    {
                        Log.Warn("FaceSign, handleFaceSign failed!");
                    }
				}
                return result;
                });

        }

	    public IObservable<RxHttpResult<VoteShortUrlResponse>> GetVoteShortUrl(string longUrl)
	    {
		    Log.Info("GetVoteShortUrl, longUrl:" + longUrl);
		    var url = uris.getVoteUrl();
		    var httpPost = new HttpPost(url);
		    // The long URL is placed verbatim between the quotes of a hand-built JSON object.
		    var json = "{\"longUrl\":\"" + longUrl + "\"}";
		    httpPost.setData(json);
		    return GetObjectResultObservable<VoteShortUrlResponse>(httpPost);

	    }

	    public IObservable<RxHttpResult<ShareConferenceInfoResponse>> GetShareConferenceInfo(string number)
	    {
			Log.Info("GetShareConferenceInfo: " + number);
			var url = uris.getShareConference(number);
			var httpRequest = new HttpGet(url);
		    return GetObjectResultObservable<ShareConferenceInfoResponse>(httpRequest);
	    }

	    public IObservable<RxHttpResult<object>> ValidateCalleePassword(string number, string password,
		    string scheduledEventId = "")
	    {

		    Log.Info("ValidateCalleePassword, number=" + number);
		    var url = uris.getValidatePwd();
		    // In password mode the body carries vcNumber, passwd and deviceType "passwd". Null
		    // arguments are sent as empty strings.
		    var json = JsonConvert.SerializeObject(new { vcNumber = number ?? "", passwd = password ?? "", deviceType = "passwd" });
		    // A non-empty scheduledEventId switches to scheduled-event mode. That replaces the
		    // whole body, drops the password and sets deviceType to "dating".
		    if (!string.IsNullOrEmpty(scheduledEventId))
		    {
			    json = JsonConvert.SerializeObject(new { vcNumber = number ?? "", scheduledEventId = scheduledEventId ?? "", deviceType = "dating" });
		    }
		    var httpPut = new HttpPut(url);
		    httpPut.setData(json);
		    // The reply is deserialized as a plain object, so callers mainly rely on the result's
		    // error state.
		    return GetObjectResultObservable<object>(httpPut);
	    }

	    public IObservable<RxHttpResult<RecordAuthor>> CheckRecordAuthor(string conferenceNumber)
	    {
			
		    Log.Info("CheckRecordAuthor, conferenceNo: " + conferenceNumber);
		    // Uses the same endpoint as CheckRecordAuth further down; only the log text differs.
		    var url = uris.getRecordAuthorUrl(conferenceNumber);
		    var request = new HttpGet(url);
		    return GetObjectResultObservable<RecordAuthor>(request);
	    }

	    public IObservable<RxHttpResult<ChargeStorage>> CheckChargeStorage(string recordingUrl)
	    {
			
		    Log.Info("CheckChargeStorage, recordingUrl: " + recordingUrl);
		    var url = uris.getChargeStorageUrl(recordingUrl);
		    var request = new HttpGet(url);
		    return GetObjectResultObservable<ChargeStorage>(request);
	    }

	    public IObservable<RxHttpResult<object>> HandsUp(string conferenceNumber)
	    {

		    Log.Info("HandsUp, conferenceNumber: " + conferenceNumber);
		    var url = uris.getHandsUpUrl(conferenceNumber);
		    // The POST is sent with no body, because the conference number is carried only in the
		    // URL. HandsDown and EndSpeaking follow the same pattern.
		    var request = new HttpPost(url);
		    return GetObjectResultObservable<object>(request);
	    }

	    public IObservable<RxHttpResult<object>> HandsDown(string conferenceNumber)
	    {
			
		    Log.Info("HandsDown, conferenceNumber: " + conferenceNumber);
		    var url = uris.getHandsDownUrl(conferenceNumber);
		    var request = new HttpPost(url);
		    return GetObjectResultObservable<object>(request);
	    }

	    public IObservable<RxHttpResult<object>> EndSpeaking(string conferenceNumber)
	    {
			
		    Log.Info("EndSpeaking, conferenceNumber: " + conferenceNumber);
		    var url = uris.getEndSpeakingUrl(conferenceNumber);
		    var request = new HttpPost(url);
		    return GetObjectResultObservable<object>(request);
	    }

	    public  IObservable<RxHttpResult<MeetingRoomScheduledCallData>> GetOnlyScheduledCall(string meetingNumber)
	    {
		    Log.Info("GetOnlyScheduledCall, meetingNumber:" + meetingNumber);
		    var url = uris.getOnlyScheduledCallUrl(meetingNumber);
		    var httpGet = new HttpGet(url);
		    return GetObjectResultObservable<MeetingRoomScheduledCallData>(httpGet);
	    }

	    public IObservable<RxHttpResult<bool>> SetCallHistory2Server(CallHistory callHistory)
	    {
		    var url = uris.getCallHistoryUrl();
		    // Call history is uploaded with PUT as JSON from JsonUtil, and the reply is read as a
		    // bool.
		    HttpRequest request = new HttpPut(url);
		    var data = JsonUtil.toJson(callHistory);
		    request.setData(data);
		    // Only the URL is Base64-encoded in the log; the call-history JSON is logged as is.
		    Log.Info("SetCallHistory2Server,url:" + LogUtil.Base64Log(url.AbsoluteUri) + ",data:" + data);
		    return GetObjectResultObservable<bool>(request);
	    }

	    public IObservable<RxHttpResult<string>> GetCallHistory()
	    {
		    var url = uris.GetCallhistoryEx();
		    Log.Info("GetCallHistory:" + LogUtil.Base64Log(url.AbsoluteUri));
		    var request = new HttpGet(url);
		    // The history comes back as raw text, and parsing is left to the caller.
		    return GetStringResultObservable(request);
	    }

	    public IObservable<RxHttpResult<EndMeetingResponse>> EndMeeting(string meetingId, string callUri, string conferenceNo)
	    {
			
		    Log.Info("EndMeeting, meetingId:" + meetingId + ", callUri:" + callUri + ", conferenceNo:" + conferenceNo);
		    // All three identifiers go into the URL through GetEndMeetingUrl, and the POST has no
		    // body.
		    var url = uris.GetEndMeetingUrl(meetingId, callUri, conferenceNo);
		    var request = new HttpPost(url);
		    return GetObjectResultObservable<EndMeetingResponse>(request);
	    }
	    
	    public IObservable<RxHttpResult<RecordAuthor>> CheckRecordAuth(string conferenceNo)
	    {
			
		    Log.Info("--Check Record Auth-- vcNumber=" + conferenceNo);
		    // Same endpoint and result type as CheckRecordAuthor above.
		    var url = uris.getRecordAuthorUrl(conferenceNo);
		    var request = new HttpGet(url);
		    return GetObjectResultObservable<RecordAuthor>(request);
	    }

	    public IObservable<RxHttpResult<ChargeStorage>> CheckRecordChargeStorage(string recordingUrl)
	    {
			Log.Info("<--checkChargeStorage--> recordingUrl:" + recordingUrl);
		    // Same endpoint and result type as CheckChargeStorage above.
		    var url = uris.getChargeStorageUrl(recordingUrl);
		    var request = new HttpGet(url);
		    return GetObjectResultObservable<ChargeStorage>(request);
	    }

	    public IObservable<RxHttpResult<FraudKeysResponse>> GetFraudKeys()
	    {
			Log.Info("GetFraudKeys");
			var uri = uris.GetFraudKeysUri();
			var request = new HttpGet(uri);
		    return GetObjectResultObservable<FraudKeysResponse>(request);
	    }

	    public IObservable<RxHttpResult<string>> CheckIfHost(string userId, string number, string scheduledMeetingId = "")
	    {
		    Log.Info("CheckIfHost");
		    // scheduledMeetingId defaults to an empty string and is handed to the URI builder with
		    // the user and number. The answer stays as unparsed text.
		    var url = uris.GetCheckIfHostUri(userId, number, scheduledMeetingId);
		    var request = new HttpGet(url);
		    return GetStringResultObservable(request);
	    }

	    public IObservable<RxHttpResult<string>> GetMeetingConflictInfo()
	    {
		    Log.Info("<--GetMeetingConflictInfo-->");
		    var url = uris.GetMeetingConflictInfoUri();
		    var request = new HttpGet(url);
		    // The endpoint takes no arguments, so any selection comes from the URI builder or the
		    // session state behind it.
		    return GetStringResultObservable(request);
	    }

	    public IObservable<RxHttpResult<CallUrlInfoResponse>> GetMeetingUserUrlInfo(string callUrl)
	    {
		    Log.Info("GetMeetingUserUrlInfo:" + callUrl);
		    // Hits the same incoming-call endpoint as GetIncomingCallUrlInfo; only the log label
		    // differs.
		    var url = uris.getIncomingCallUriInfo(callUrl);
		    var httpGet = new HttpGet(url);
		    return GetObjectResultObservable<CallUrlInfoResponse>(httpGet);
	    }

	    public IObservable<RxHttpResult> RestFinishConflictConference(string meetingId)
	    {
		    Log.Info("--RestFinishConflictConference-- meetingId:" + meetingId);
		    var url = uris.getFinishConflictConferenceUrl();
		    // A null meetingId is sent as an empty string. The reply is read through the no-data
		    // helper, so only success or failure reaches the caller.
		    var json = JsonConvert.SerializeObject(new {meetingId = meetingId ?? ""});
		    var httpPut = new HttpPut(url);
		    httpPut.setData(json);
		    return GetNoDataResultObservable(httpPut);
		}
    }
}
