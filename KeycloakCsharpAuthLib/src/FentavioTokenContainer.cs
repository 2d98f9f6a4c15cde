/*
 * Holds one token response from the server and answers questions about it. Payloads are decoded
 * with JwtSecurityTokenHandler.ReadJwtToken and mapped onto typed claim objects without a
 * signature check. Only IsTokenValid checks the access token's RSA signature against a PEM public
 * key. Both expiry checks catch every exception and report expired, so a missing or malformed
 * token acts like an expired one for the controller.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Net.Http;
using System.Security.Claims;
using System.Security.Cryptography;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace KeycloakCsharpAuthLib
{
    public class FentavioTokenContainer
    {
        public string access_token { get; set; }
        public int expires_in { get; set; }
        public int refresh_expires_in { get; set; }
        public string refresh_token { get; set; }
        public string token_type { get; set; }
        public string session_state { get; set; }
        public string scope { get; set; }

        public bool IsAccessTokenExpired()
        {
            try
            {
                DateTime tokenExpDate = GetAccessTokenContent().getTokenExpDate();
                return DateTime.Now > tokenExpDate;
            }
            catch (Exception)
            {
                return true;
            }
        }

        public bool IsRefreshTokenExpired()
        {
            try
            {
                DateTime tokenExpDate = GetRefreshTokenContent().getTokenExpDate();
                return DateTime.Now > tokenExpDate;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// Decodes the payload only; the signature is checked separately by IsTokenValid.
        /// </summary>
        public FentavioAccessTokenObject GetAccessTokenContent()
        {
            if (access_token == null) throw new Exception("License Token must be retrived from server before first.");
            return tokenDeserilize<FentavioAccessTokenObject>(access_token);
        }

        public FentavioJwtRefreshToken GetRefreshTokenContent()
        {
            if (refresh_token == null) throw new Exception("License Token must be retrived from server before first.");
            return tokenDeserilize<FentavioJwtRefreshToken>(refresh_token);
        }

        public string GetRefreshTokenAsString()
        {
            if (refresh_token == null) throw new Exception("License Token must be retrived from server before first.");
            return refresh_token;
        }

        /// <summary>
        /// ReadJwtToken throws for a null or malformed access token, so this never returns null.
        /// </summary>
        public string GetAccessTokenContentAsJsonString()
        {
            var handler = new JwtSecurityTokenHandler();
            var jwt = handler.ReadJwtToken(access_token);
            string json = jwt.Payload.SerializeToJson();
            return json;
        }

        public bool IsTokenValid(string certificate)
        {
            // An empty or missing key or token fails at once, without parsing.
            if (certificate == null || certificate == "" || access_token == null) return false;
            return ValidateJasonWebToken(certificate, access_token);
        }

        /// <summary>
        /// Reads the token without validating it, serializes its payload and maps it onto T with
        /// Json.NET, which ignores claims T lacks.
        /// </summary>
        private T tokenDeserilize<T>(string token)
        {
            var handler = new JwtSecurityTokenHandler();
            var jwt = handler.ReadJwtToken(token);
            string json = jwt.Payload.SerializeToJson();
            T content = JsonConvert.DeserializeObject<T>(json);
            if (content == null) throw new Exception("JSON format is not match with required Type.");
            return content;
        }

        private roless Test(JToken res)
        {
            roless finalResult = res.ToObject<roless>();
            return finalResult;
        }

        private class roless
        {
            public string[] roles;
        }

        /// <summary>
        /// Strips the PEM header, footer and line feeds to leave base64 key data; any failure in
        /// decoding, key import or validation reads as invalid.
        /// </summary>
        public bool ValidateJasonWebToken(string fullKey, string jwtToken)
        {
            try
            {
                string pubKey = fullKey.Replace("-----BEGIN PUBLIC KEY-----", "");
                pubKey = pubKey.Replace("-----END PUBLIC KEY-----", "");
                pubKey = pubKey.Replace("\n", "");

                Validate(jwtToken, pubKey);
                return true;
            }
            catch (Exception)
            { return false; }
            
        }

        private void Validate(string token, string key)
        {
            // The base64 data is a DER public key structure that BouncyCastle parses. The cast
            // expects RSA, so any other key type throws and ValidateJasonWebToken reports invalid.
            var keyBytes = Convert.FromBase64String(key);
            AsymmetricKeyParameter asymmetricKeyParameter = PublicKeyFactory.CreateKey(keyBytes);
            RsaKeyParameters rsaKeyParameters = (RsaKeyParameters)asymmetricKeyParameter;
            // Modulus and exponent are copied as unsigned big-endian bytes, the form RSAParameters
            // expects.
            RSAParameters rsaParameters = new RSAParameters
            {
                Modulus = rsaKeyParameters.Modulus.ToByteArrayUnsigned(),
                Exponent = rsaKeyParameters.Exponent.ToByteArrayUnsigned()
            };
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            rsa.ImportParameters(rsaParameters);

            // Signature is required and checked, and the handler's default lifetime check still
            // applies to tokens carrying exp; audience and issuer are not checked.
            var validationParameters = new TokenValidationParameters
            {
                RequireExpirationTime = false,
                RequireSignedTokens = true,
                ValidateAudience = false,
                ValidateIssuer = false,
                IssuerSigningKey = new RsaSecurityKey(rsa)
            };

            var handler = new JwtSecurityTokenHandler();
            // ValidateToken throws when validation fails; the returned principal is not needed.
            ClaimsPrincipal claims = handler.ValidateToken(token, validationParameters, out SecurityToken securityToken);
        }

    }
}
