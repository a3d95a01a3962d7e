/*
 * Carries an access token, its type and its expiry value from an authentication response.
 */
namespace LPRCommon.VehicleRecognition
{
    public class AWSCognitoResponse
    {
        public string AccessToken { get; set; }
        public int ExpiresIn { get; set; }
        public string TokenType { get; set; }
    }
}
