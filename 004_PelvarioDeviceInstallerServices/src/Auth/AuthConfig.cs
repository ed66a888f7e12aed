using System.Collections.Generic;
using System.Linq;

namespace Pelvario.DeviceInstaller.Services.Auth
{
    /// <summary>
    /// Resource Owner Password Credentials authentication flow configuration
    /// </summary>
    public abstract class AuthConfig
    {
        protected abstract string Instance { get; }
        protected abstract string Domain { get; }
        public abstract string Tenant { get; }
        public abstract string ClientId { get; }
        public string Authority => $"{Scheme}://{Instance}/{Domain}/{PolicyName}/oauth2/v2.0/token";

        /// <summary>
        /// Every environment's authority is reached over HTTPS; Local takes the scheme of its setting.
        /// </summary>
        protected virtual string Scheme => "https";

        protected virtual string PolicyName => "B2C_1A_ROPC_Auth";

        /// <summary>
        /// Space-separated, e.g. "openid profile offline_access" followed by any scope a subclass
        /// adds.
        /// </summary>
        public string Scope => string.Join(" ", Scopes);
        protected virtual IEnumerable<string> Scopes
        {
            get
            {
                yield return "openid";
                yield return "profile";
                yield return "offline_access";
            }
        }

        public class Dev : AuthConfig
        {
            protected override string Instance => "authstage.example";
            protected override string Domain => "directorystage.example";
            public override string ClientId => "<CLIENT_ID_NONPROD>";
            public override string Tenant => "<TENANT_ID_NONPROD>";

            /// <summary>
            /// Union drops duplicates and keeps first-seen order, so the extra scope comes after
            /// the three base ones.
            /// </summary>
            protected override IEnumerable<string> Scopes => base.Scopes.Union(new[]
            {
                "https://directorystage.example/installer-app/user_impersonation"
        });
        }

        /// <summary>
        /// Uses the same stage host, directory, ids and scope as Dev.
        /// </summary>
        public class UAT : AuthConfig
        {
            protected override string Instance => "authstage.example";
            protected override string Domain => "directorystage.example";
            public override string ClientId => "<CLIENT_ID_NONPROD>";
            public override string Tenant => "<TENANT_ID_NONPROD>";

            protected override IEnumerable<string> Scopes => base.Scopes.Union(new[]
            {
                "https://directorystage.example/installer-app/user_impersonation"
        });
        }

        /// <summary>
        /// Dev's directory, client and scopes at a host given by a setting (AppSettings.AuthHost, a URL
        /// such as the back end's stand-in on this machine), with that URL's scheme and port.
        /// </summary>
        public class Local : Dev
        {
            private readonly System.Uri _host;

            public Local(string host)
            {
                // A relative, malformed or null host throws here, when the config is built.
                _host = new System.Uri(host);
            }

            protected override string Scheme => _host.Scheme;
            protected override string Instance => _host.Authority;
        }

        public class Prod : AuthConfig
        {
            protected override string Instance => "authlive.example";
            protected override string Domain => "directorylive.example";
            public override string ClientId => "<CLIENT_ID_PROD>";
            public override string Tenant => "<TENANT_ID_PROD>";

            protected override IEnumerable<string> Scopes => base.Scopes.Union(new[]
            {
                "https://directorylive.example/installer-app/user_impersonation"
        });
        }
    }
}
