using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace GeneralUI.Util
{
    /// <summary>
    /// Helpers for the OAuth 2.0 sign-in with PKCE: random state and verifier, the SHA-256
    /// challenge, and a free loopback port for the redirect.
    /// </summary>
    public static class GoogleSigninUtils
    {
        /// <summary>
        /// Returns length random bytes as unpadded base64url text.
        /// </summary>
        public static string randomDataBase64url(uint length)
        {
            return base64urlencodeNoPadding(RandomNumberGenerator.GetBytes((int)length));
        }

        /// <summary>
        /// Returns the SHA-256 hash of the ASCII text.
        /// </summary>
        public static byte[] sha256(string inputString)
        {
            return SHA256.HashData(Encoding.ASCII.GetBytes(inputString));
        }

        /// <summary>
        /// Base64url encoding (RFC 4648 section 5) without the '=' padding.
        /// </summary>
        public static string base64urlencodeNoPadding(byte[] buffer)
        {
            return Convert.ToBase64String(buffer).Replace("+", "-").Replace("/", "_").Replace("=", "");
        }

        /// <summary>
        /// Asks the system for a free TCP port on the loopback address. The port is released before
        /// returning, so another program could take it first.
        /// </summary>
        public static int GetRandomUnusedPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
