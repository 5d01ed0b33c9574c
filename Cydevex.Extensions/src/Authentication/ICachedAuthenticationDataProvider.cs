/*
 * Extends the authentication data provider with parameterless Save and Load operations.
 */
namespace Cydevex.Extensions.Authentication;

public interface ICachedAuthenticationDataProvider : IAuthenticationDataProvider
{
    void Save();

    void Load();
}
