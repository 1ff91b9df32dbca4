// Stand-in for the GameSparks SDK client: the standard requests the game sends. Own code written
// from what the game's scripts call; each setter adds one field of the request.
using System;
using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;

namespace GameSparks.Api.Requests
{
    /// <summary>Registers or signs in the device's player; answered with an AuthenticationResponse.</summary>
    public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, AuthenticationResponse>
    {
        public DeviceAuthenticationRequest() : base("DeviceAuthenticationRequest")
        {
            request.AddString("deviceId", SystemInfo.deviceUniqueIdentifier);
            request.AddString("deviceOS", Application.platform.ToString());
        }

        public DeviceAuthenticationRequest SetDisplayName(string displayName)
        {
            request.AddString("displayName", displayName);
            return this;
        }

        protected override GSTypedResponse BuildResponse(GSObject response) => new AuthenticationResponse(response);
    }

    /// <summary>Signs in with a Facebook access token; answered with an AuthenticationResponse.</summary>
    public class FacebookConnectRequest : GSTypedRequest<FacebookConnectRequest, AuthenticationResponse>
    {
        public FacebookConnectRequest() : base("FacebookConnectRequest") { }

        public FacebookConnectRequest SetAccessToken(string accessToken)
        {
            request.AddString("accessToken", accessToken);
            return this;
        }

        protected override GSTypedResponse BuildResponse(GSObject response) => new AuthenticationResponse(response);
    }

    /// <summary>Asks for the signed-in player's account (user id, external ids).</summary>
    public class AccountDetailsRequest : GSTypedRequest<AccountDetailsRequest, AccountDetailsResponse>
    {
        public AccountDetailsRequest() : base("AccountDetailsRequest") { }

        protected override GSTypedResponse BuildResponse(GSObject response) => new AccountDetailsResponse(response);
    }

    /// <summary>Changes the player's display name.</summary>
    public class ChangeUserDetailsRequest : GSTypedRequest<ChangeUserDetailsRequest, ChangeUserDetailsResponse>
    {
        public ChangeUserDetailsRequest() : base("ChangeUserDetailsRequest") { }

        public ChangeUserDetailsRequest SetDisplayName(string displayName)
        {
            request.AddString("displayName", displayName);
            return this;
        }

        protected override GSTypedResponse BuildResponse(GSObject response) => new ChangeUserDetailsResponse(response);
    }

    /// <summary>Asks for the download URL of an uploaded file by short code.</summary>
    public class GetDownloadableRequest : GSTypedRequest<GetDownloadableRequest, GetDownloadableResponse>
    {
        public GetDownloadableRequest() : base("GetDownloadableRequest") { }

        public GetDownloadableRequest SetShortCode(string shortCode)
        {
            request.AddString("shortCode", shortCode);
            return this;
        }

        protected override GSTypedResponse BuildResponse(GSObject response) => new GetDownloadableResponse(response);
    }

    /// <summary>Unlinks a social account (systemId "FB" for Facebook).</summary>
    public class SocialDisconnectRequest : GSTypedRequest<SocialDisconnectRequest, SocialDisconnectResponse>
    {
        public SocialDisconnectRequest() : base("SocialDisconnectRequest") { }

        public SocialDisconnectRequest SetSystemId(string systemId)
        {
            request.AddString("systemId", systemId);
            return this;
        }

        protected override GSTypedResponse BuildResponse(GSObject response) => new SocialDisconnectResponse(response);
    }

    /// <summary>Enters (or with action "cancel" leaves) matchmaking; the result comes as a message.</summary>
    public class MatchmakingRequest : GSTypedRequest<MatchmakingRequest, MatchmakingResponse>
    {
        public MatchmakingRequest() : base("MatchmakingRequest") { }

        public MatchmakingRequest SetAction(string action)
        {
            request.AddString("action", action);
            return this;
        }

        public MatchmakingRequest SetMatchGroup(string matchGroup)
        {
            request.AddString("matchGroup", matchGroup);
            return this;
        }

        public MatchmakingRequest SetMatchShortCode(string matchShortCode)
        {
            request.AddString("matchShortCode", matchShortCode);
            return this;
        }

        public MatchmakingRequest SetSkill(long skill)
        {
            request.AddNumber("skill", skill);
            return this;
        }

        protected override GSTypedResponse BuildResponse(GSObject response) => new MatchmakingResponse(response);
    }

    /// <summary>Challenges other players; answered with the new challenge's instance id.</summary>
    public class CreateChallengeRequest : GSTypedRequest<CreateChallengeRequest, CreateChallengeResponse>
    {
        public CreateChallengeRequest() : base("CreateChallengeRequest") { }

        public CreateChallengeRequest SetChallengeShortCode(string challengeShortCode)
        {
            request.AddString("challengeShortCode", challengeShortCode);
            return this;
        }

        public CreateChallengeRequest SetUsersToChallenge(List<string> usersToChallenge)
        {
            request.AddStringList("usersToChallenge", usersToChallenge);
            return this;
        }

        /// <summary>Sent as an ISO-8601 UTC string.</summary>
        public CreateChallengeRequest SetEndTime(DateTime endTime)
        {
            request.AddDate("endTime", endTime);
            return this;
        }

        protected override GSTypedResponse BuildResponse(GSObject response) => new CreateChallengeResponse(response);
    }

    /// <summary>Withdraws a challenge this player issued.</summary>
    public class WithdrawChallengeRequest : GSTypedRequest<WithdrawChallengeRequest, WithdrawChallengeResponse>
    {
        public WithdrawChallengeRequest() : base("WithdrawChallengeRequest") { }

        public WithdrawChallengeRequest SetChallengeInstanceId(string challengeInstanceId)
        {
            request.AddString("challengeInstanceId", challengeInstanceId);
            return this;
        }

        protected override GSTypedResponse BuildResponse(GSObject response) => new WithdrawChallengeResponse(response);
    }

    /// <summary>Accepts a challenge issued to this player.</summary>
    public class AcceptChallengeRequest : GSTypedRequest<AcceptChallengeRequest, AcceptChallengeResponse>
    {
        public AcceptChallengeRequest() : base("AcceptChallengeRequest") { }

        public AcceptChallengeRequest SetChallengeInstanceId(string challengeInstanceId)
        {
            request.AddString("challengeInstanceId", challengeInstanceId);
            return this;
        }

        protected override GSTypedResponse BuildResponse(GSObject response) => new AcceptChallengeResponse(response);
    }

    /// <summary>Declines a challenge issued to this player.</summary>
    public class DeclineChallengeRequest : GSTypedRequest<DeclineChallengeRequest, DeclineChallengeResponse>
    {
        public DeclineChallengeRequest() : base("DeclineChallengeRequest") { }

        public DeclineChallengeRequest SetChallengeInstanceId(string challengeInstanceId)
        {
            request.AddString("challengeInstanceId", challengeInstanceId);
            return this;
        }

        protected override GSTypedResponse BuildResponse(GSObject response) => new DeclineChallengeResponse(response);
    }
}
