// Stand-in for the OWIN sign-in libraries (Owin, Microsoft.Owin, Microsoft.Owin.Security with
// .OAuth and .Cookies, and the Web API OWIN glue), which are not served here. It holds only the
// members the program's provider, start and ChallengeResult call, and hosts the OAuth token
// endpoint as a Web API route handler. It is not the real library.
using System;
using System.Collections.Generic;
using System.Net;
using AuthenticationManager = Microsoft.Owin.Security.AuthenticationManager;
using System.Net.Http;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.OAuth;
using Newtonsoft.Json.Linq;

namespace Owin
{
    /// <summary>The program's start registers its sign-in parts here, on the Web API configuration.</summary>
    public class AppBuilder
    {
        private readonly HttpConfiguration config;
        private readonly Dictionary<Type, Func<object>> factories = new Dictionary<Type, Func<object>>();

        public AppBuilder(HttpConfiguration config)
        {
            this.config = config;
        }

        public void CreatePerOwinContext<T>(Func<T> createCallback) where T : class
        {
            factories[typeof(T)] = createCallback;
        }

        /// <summary>
        /// The real UseOAuthBearerTokens adds both the authorization server and bearer
        /// authentication. This stub only maps the token path as a Web API route, so the tokens it
        /// issues authenticate no later request.
        /// </summary>
        public void UseOAuthBearerTokens(OAuthAuthorizationServerOptions options)
        {
            config.Routes.MapHttpRoute("OAuthTokenEndpoint", options.TokenEndpointPath.Value.TrimStart('/'), null, null,
                new OAuthTokenEndpointHandler(options, factories));
        }
    }
}

namespace System.Net.Http
{
    public static class OwinHttpRequestMessageExtensions
    {
        public static OwinContext GetOwinContext(this HttpRequestMessage request)
        {
            object context;
            if (!request.Properties.TryGetValue("MS_OwinContext", out context))
            {
                // A request that did not pass through the token endpoint gets a new context with
                // no factories, so Get returns null for every type. Under a real OWIN host, the
                // context comes from the request's OWIN environment.
                context = new OwinContext(request, new Dictionary<Type, Func<object>>());
                request.Properties["MS_OwinContext"] = context;
            }
            return (OwinContext)context;
        }
    }
}

namespace Microsoft.Owin
{
    public class PathString
    {
        /// <summary>
        /// The real PathString throws when a non-empty value does not start with '/'; this stub
        /// accepts any string.
        /// </summary>
        public PathString(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }

    public class OwinRequest
    {
        public OwinContext Context { get; internal set; }
        public Uri Uri { get; internal set; }
    }

    /// <summary>One request's context: its user managers and what was signed in or challenged.</summary>
    public class OwinContext
    {
        private readonly Dictionary<Type, Func<object>> factories;
        private readonly Dictionary<Type, object> made = new Dictionary<Type, object>();

        public OwinContext(HttpRequestMessage request, Dictionary<Type, Func<object>> factories)
        {
            this.factories = factories;
            Request = new OwinRequest { Context = this, Uri = request.RequestUri };
            Authentication = new AuthenticationManager();
        }

        public OwinRequest Request { get; private set; }
        public AuthenticationManager Authentication { get; private set; }

        public T Get<T>() where T : class
        {
            // The object is made on the first Get and never disposed, whereas the real per-context
            // registration creates it as the request enters and disposes it when the request ends.
            if (!made.ContainsKey(typeof(T)) && factories.ContainsKey(typeof(T)))
            {
                made[typeof(T)] = factories[typeof(T)]();
            }
            return made.ContainsKey(typeof(T)) ? (T)made[typeof(T)] : null;
        }
    }
}

namespace Microsoft.Owin.Security
{
    public class AuthenticationProperties
    {
        public AuthenticationProperties(IDictionary<string, string> dictionary)
        {
            Dictionary = dictionary;
        }

        public IDictionary<string, string> Dictionary { get; private set; }
    }

    public class AuthenticationTicket
    {
        public AuthenticationTicket(ClaimsIdentity identity, AuthenticationProperties properties)
        {
            Identity = identity;
            Properties = properties;
        }

        public ClaimsIdentity Identity { get; private set; }
        public AuthenticationProperties Properties { get; private set; }
    }

    /// <summary>Records the challenges and sign-ins of one request.</summary>
    public class AuthenticationManager
    {
        /// <summary>
        /// Challenge and SignIn only add to these lists; in the real manager they lead to a 401
        /// challenge or an authentication cookie on the response.
        /// </summary>
        public List<string> ChallengedTypes { get; } = new List<string>();
        public List<ClaimsIdentity> SignedIn { get; } = new List<ClaimsIdentity>();

        public void Challenge(params string[] authenticationTypes)
        {
            ChallengedTypes.AddRange(authenticationTypes);
        }

        public void SignIn(params ClaimsIdentity[] identities)
        {
            SignedIn.AddRange(identities);
        }
    }
}

namespace Microsoft.Owin.Security.Cookies
{
    public static class CookieAuthenticationDefaults
    {
        public const string AuthenticationType = "Cookies";
    }
}

namespace Microsoft.Owin.Security.OAuth
{
    public static class OAuthDefaults
    {
        public const string AuthenticationType = "Bearer";
    }

    public class OAuthAuthorizationServerOptions
    {
        public PathString TokenEndpointPath { get; set; }
        public OAuthAuthorizationServerProvider Provider { get; set; }
        public TimeSpan AccessTokenExpireTimeSpan { get; set; }
        public bool AllowInsecureHttp { get; set; }
    }

    public class OAuthAuthorizationServerProvider
    {
        public virtual Task ValidateClientAuthentication(OAuthValidateClientAuthenticationContext context)
        {
            return Task.FromResult<object>(null);
        }

        public virtual Task ValidateClientRedirectUri(OAuthValidateClientRedirectUriContext context)
        {
            return Task.FromResult<object>(null);
        }

        public virtual Task GrantResourceOwnerCredentials(OAuthGrantResourceOwnerCredentialsContext context)
        {
            return Task.FromResult<object>(null);
        }

        public virtual Task TokenEndpoint(OAuthTokenEndpointContext context)
        {
            return Task.FromResult<object>(null);
        }
    }

    public class OAuthValidationContext
    {
        public OwinContext OwinContext { get; internal set; }
        public OwinRequest Request { get { return OwinContext.Request; } }
        public string ClientId { get; internal set; }
        public bool IsValidated { get; private set; }
        public string Error { get; private set; }
        public string ErrorDescription { get; private set; }

        public void Validated()
        {
            IsValidated = true;
        }

        public void SetError(string error, string errorDescription)
        {
            Error = error;
            ErrorDescription = errorDescription;
            IsValidated = false;
        }
    }

    public class OAuthValidateClientAuthenticationContext : OAuthValidationContext
    {
    }

    public class OAuthValidateClientRedirectUriContext : OAuthValidationContext
    {
        public string RedirectUri { get; internal set; }
    }

    public class OAuthGrantResourceOwnerCredentialsContext : OAuthValidationContext
    {
        public string UserName { get; internal set; }
        public string Password { get; internal set; }
        public AuthenticationTicket Ticket { get; private set; }

        public void Validated(AuthenticationTicket ticket)
        {
            Ticket = ticket;
            Validated();
        }
    }

    public class OAuthTokenEndpointContext
    {
        public AuthenticationProperties Properties { get; internal set; }
        public IDictionary<string, object> AdditionalResponseParameters { get; } = new Dictionary<string, object>();
    }

    /// <summary>
    /// The token endpoint for the password grant: it reads the form, asks the provider to validate
    /// the client and the credentials, and answers a bearer token or an OAuth error.
    /// </summary>
    public class OAuthTokenEndpointHandler : HttpMessageHandler
    {
        private readonly OAuthAuthorizationServerOptions options;
        private readonly Dictionary<Type, Func<object>> factories;

        public OAuthTokenEndpointHandler(OAuthAuthorizationServerOptions options, Dictionary<Type, Func<object>> factories)
        {
            this.options = options;
            this.factories = factories;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var form = request.Content == null ? new System.Collections.Specialized.NameValueCollection() : await request.Content.ReadAsFormDataAsync(cancellationToken);
            // Only the password grant is served here, while the real server also handles grants
            // such as client_credentials and refresh_token.
            if (form["grant_type"] != "password")
            {
                return Error(request, "unsupported_grant_type", null);
            }
            OwinContext owinContext = new OwinContext(request, factories);
            request.Properties["MS_OwinContext"] = owinContext;
            var client = new OAuthValidateClientAuthenticationContext { OwinContext = owinContext, ClientId = form["client_id"] };
            await options.Provider.ValidateClientAuthentication(client);
            if (!client.IsValidated)
            {
                return Error(request, client.Error ?? "invalid_client", client.ErrorDescription);
            }
            var grant = new OAuthGrantResourceOwnerCredentialsContext { OwinContext = owinContext, ClientId = client.ClientId, UserName = form["username"], Password = form["password"] };
            await options.Provider.GrantResourceOwnerCredentials(grant);
            if (!grant.IsValidated)
            {
                return Error(request, grant.Error ?? "invalid_grant", grant.ErrorDescription);
            }
            var token = new OAuthTokenEndpointContext { Properties = grant.Ticket.Properties };
            await options.Provider.TokenEndpoint(token);
            // The token is 32 random bytes in Base64, tied to no user, whereas the real server
            // issues a protected, serialized ticket. AllowInsecureHttp is never read, so HTTP and
            // HTTPS are handled alike.
            byte[] random = new byte[32];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(random);
            }
            JObject body = new JObject
            {
                ["access_token"] = Convert.ToBase64String(random),
                ["token_type"] = "bearer",
                ["expires_in"] = (long)options.AccessTokenExpireTimeSpan.TotalSeconds
            };
            foreach (KeyValuePair<string, object> parameter in token.AdditionalResponseParameters)
            {
                body[parameter.Key] = JToken.FromObject(parameter.Value);
            }
            return Json(request, HttpStatusCode.OK, body);
        }

        private static HttpResponseMessage Error(HttpRequestMessage request, string error, string description)
        {
            JObject body = new JObject { ["error"] = error };
            if (description != null)
            {
                body["error_description"] = description;
            }
            return Json(request, HttpStatusCode.BadRequest, body);
        }

        private static HttpResponseMessage Json(HttpRequestMessage request, HttpStatusCode status, JObject body)
        {
            return new HttpResponseMessage(status)
            {
                RequestMessage = request,
                Content = new StringContent(body.ToString(Newtonsoft.Json.Formatting.None), Encoding.UTF8, "application/json")
            };
        }
    }
}
