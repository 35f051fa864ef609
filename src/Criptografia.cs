/*
 * Checks a password against a stored HMAC-SHA512 hash keyed with the stored salt.
 */
using System.Security.Cryptography;
using System.Text;

namespace ralsaRa.Model
{
    public class Criptografia
    {
        public bool VerifyPasswordHash(string password, byte[] passwordHash, byte[] passwordSalt)
        {
            // A missing hash or salt counts as a failed match instead of throwing.
            if (passwordHash == null || passwordSalt == null)
                return false;
            using (var hmac = new HMACSHA512(passwordSalt))
            {
                // The password is encoded as UTF-8 before hashing, so the stored hash must have
                // been made the same way.
                var computedHash = hmac.ComputeHash(System.Text.Encoding.UTF8.GetBytes(password));
                for (int i = 0; i < computedHash.Length; i++)
                {
                    // Returns false at the first differing byte; true only when every computed
                    // byte matches.
                    if (computedHash[i] != passwordHash[i])
                        return false;
                }
            }
            return true;
        }
    }
}
