using Microsoft.IdentityModel.Tokens;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;

namespace ralsaRa.Model
{
    /// <summary>
    /// Issues and checks HS256 tokens with one process-wide key. A token from one process validates
    /// in another only when both read the same JwtSecretKey setting; otherwise each process draws
    /// its own random key and rejects the other's tokens.
    /// </summary>
    public class JwtGenerator
    {
        // Chave secreta para assinatura do token: a configuração JwtSecretKey, a mesma em todas as instâncias e reinícios (sem ela, uma chave aleatória por processo)
        private static readonly string SecretKey = BDConn.Configuracao("JwtSecretKey", null) ?? GenerateSecretKey();

        /// <summary>
        /// Gera o token JWT com as claims padronizadas: idUsuario, jti e iat
        /// </summary>
        public static string GenerateJwtToken(int idUsuario)
        {
            // Definir como a assinatura será feita (HS256)
            var key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(SecretKey));
            // The validator rebuilds the key from the same UTF-8 bytes of SecretKey, so the
            // encoding must change on both sides together or every signature check fails.
            var creds = new SigningCredentials(key, SecurityAlgorithms.HmacSha256);

            // Definir as claims padronizadas com prefixo
            var claims = new[]
            {
                new Claim("idUsuario", idUsuario.ToString()),                                      // ID do usuário
                new Claim("jti", Guid.NewGuid().ToString()),                                        // Identificador único do token
                new Claim("iat", DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(), ClaimValueTypes.Integer64) // Timestamp de emissão
            };

            // Criar o token
            var token = new JwtSecurityToken(
                issuer: null,              // Não define issuer
                audience: null,            // Não define audience
                claims: claims,            // Claims com prefixo (nunca 'sub')
                expires: DateTime.UtcNow.AddHours(1),  // Expiração em 1 hora
                signingCredentials: creds  // Assinatura com HS256
            );

            // Retornar o token serializado
            return new JwtSecurityTokenHandler().WriteToken(token);
        }

        /// <summary>
        /// Valida a assinatura e integridade do token JWT
        /// </summary>
        public static bool ValidateJwtToken(string token)
        {
            // Every failure becomes false and the reason is lost: null or malformed input, a wrong
            // signature, or an expired token.
            try
            {
                // Recriar a chave usando os mesmos bytes da geração
                var key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(SecretKey));
                // ClockSkew keeps the library default, so a token is still accepted a few minutes
                // past the one-hour expiry set at generation.
                var tokenHandler = new JwtSecurityTokenHandler();

                // Definir parâmetros de validação CORRETAMENTE
                var validationParameters = new TokenValidationParameters
                {
                    ValidateIssuer = false,           // Não valida issuer (nossos tokens não têm)
                    ValidateAudience = false,         // Não valida audience (nossos tokens não têm)
                    IssuerSigningKey = key,           // Chave para verificar a assinatura
                    RequireSignedTokens = true,       // Exige que token seja assinado
                    ValidateLifetime = true           // Valida expiração do token
                };

                // Validar o token (função espera: token, validationParameters, out validatedToken)
                tokenHandler.ValidateToken(token, validationParameters, out var validatedToken);

                // Reaching here only means ValidateToken did not throw; validatedToken and its
                // claims are not read.
                return true;  // Token é válido e assinado
            }
            catch (Exception)
            {
                return false;  // Token inválido, expirado ou com assinatura errada
            }
        }

        /// <summary>
        /// Gera uma chave secreta para assinatura do token
        /// </summary>
        private static string GenerateSecretKey()
        {
            // The HMAC key is the UTF-8 bytes of the Base64 text, not these raw bytes. Example: 32
            // bytes give 11 Base64 groups of 4 chars, so 44 characters (one '=' pad), so a 44-byte
            // key.
            var keyBytes = new byte[32]; // 256 bits

            // Gerar bytes aleatórios para a chave
            using (var rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
            {
                rng.GetBytes(keyBytes);
            }

            return Convert.ToBase64String(keyBytes);
        }
    }
}
