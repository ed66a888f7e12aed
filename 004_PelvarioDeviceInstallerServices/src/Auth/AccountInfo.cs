/*
 * Holds an access and refresh token pair and reads account details out of the access token's JWT
 * payload. The constructor only stores the tokens, so the claim properties stay empty until
 * InitializeClaims or SetTokens runs. SetTokens replaces both tokens and then reparses. Populate
 * copies the parsed values into a string dictionary by fixed key names.
 */
using Pelvario.DeviceInstaller.Core.Entities;
using Pelvario.DeviceInstaller.Services;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;

namespace Pelvario.DeviceInstaller.Services.Auth
{
    public class AccountInfo : IAccountInfo
    {
        public AccountInfo(string accessToken, string refreshToken)
        {
            AccessToken = accessToken;
            RefreshToken = refreshToken;
        }

        internal string AccessToken { get; private set; }
        internal string RefreshToken { get; private set; }

        internal bool SetTokens(string accessToken, string refreshToken)
        {
            AccessToken = accessToken;
            RefreshToken = refreshToken;
            return InitializeClaims();
        }

        public int AccountId { get; private set; }
        public string ActivationCode { get; private set; }
        public string CompanyCode { get; private set; }
        public string CompanyName { get; private set; }
        public DateTime Expiration { get; private set; }

        internal bool InitializeClaims()
        {
            // Only the three strings are reset; AccountId and Expiration change only when a parse
            // succeeds.
            CompanyName = ActivationCode = CompanyCode = default;

            var listOfTokensFromResponse = AccessToken?.Split(".");

            // A null token gives a null length, so the check fails and false is returned; a JWT
            // needs header, payload and signature segments, and only the payload at index 1 is
            // decoded.
            if (listOfTokensFromResponse?.Length >= 3)
            {
                var payload = JwtPayload.Base64UrlDeserialize(listOfTokensFromResponse[1]);

                // The account id claim must exist and its text must parse as an int (a JSON number
                // 1234 or the string "1234" both give 1234); otherwise no other claim is read.
                if (payload.TryGetValue("extension_AccountId", out var accountId) && int.TryParse(accountId.ToString(), out var parsedAccountId))
                {
                    AccountId = parsedAccountId;
                    // ValidTo is the token's exp claim as a UTC time.
                    Expiration = payload.ValidTo;
                    ActivationCode = payload.GetValueOrDefault("extension_InstallerActivationCode")?.ToString();
                    CompanyCode = payload.GetValueOrDefault("extension_CompanyCode")?.ToString();
                    CompanyName = payload.GetValueOrDefault("extension_CompanyName")?.ToString();

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Existing keys are overwritten; an unparsed AccountId is written as "0", and the string
        /// values may be null.
        /// </summary>
        public void Populate(IDictionary<string, string> properties)
        {
            properties["AccountId"] = AccountId.ToString();
            properties["ActivationCode"] = ActivationCode;
            properties["CompanyCode"] = CompanyCode;
            properties["CompanyName"] = CompanyName;
        }
    }
}
