/*
 * Sends one request to an endpoint described by a MethodConfig and returns the raw response body.
 * A fresh HttpClient gets a JSON Accept header and an Accept-Language built from the machine's UI
 * culture. It also gets an Authorization header when the endpoint allows Bearer and a token is
 * present, plus any caller headers. The data then goes into the query string for GET or into a
 * UTF-8 JSON body for POST.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using UtilsLib.ApiWorks.Contracts;
using HttpMethod = UtilsLib.ApiWorks.Contracts.HttpMethod;

namespace UtilsLib.ApiWorks.ServerInterface {
    public class Credentials {
        public string Login;
        public string PasswordHash;
        public string Token;
    }

    public static class ServerUtils {
        public static async Task<string> SendRequestAsync( MethodConfig config, Credentials authority, string data, Dictionary<string, string> headers = null ) {
            using var client = new HttpClient();
            client.DefaultRequestHeaders.Accept.Add( new MediaTypeWithQualityHeaderValue( "application/json" ) );

            foreach( var auth in config.SupportedAuthorizationTypes ) {
                try {
                    switch( auth ) {
                        case AuthorizationType.None:
                            break;
                        case AuthorizationType.Bearer:
                            // A missing token throws here only to be caught below, which skips the
                            // header and lets the request go out without authorization. An unknown
                            // type's NotSupportedException is not caught and ends the call.
                            if( string.IsNullOrWhiteSpace( authority?.Token ) ) {
                                throw new InvalidOperationException();
                            }

                            var authenticationHeader = new AuthenticationHeaderValue( "Bearer", authority.Token );
                            client.DefaultRequestHeaders.Authorization = authenticationHeader;
                            break;
                        default:
                            throw new NotSupportedException( $"Authorization type {auth} isn't supported." );
                    }
                }
                catch( InvalidOperationException ) {
                }
            }

            var cultureInfo = CultureInfo.InstalledUICulture;
            // For an en-US culture this yields "en-US,en,eng".
            var value = cultureInfo.Name + "," + cultureInfo.TwoLetterISOLanguageName + "," + cultureInfo.ThreeLetterISOLanguageName;
            client.DefaultRequestHeaders.Add( "Accept-Language", value );

            if( headers != null ) {
                foreach( var header in headers ) {
                    client.DefaultRequestHeaders.Add( header.Key, header.Value );
                }
            }

            HttpResponseMessage response;
            switch( config.RequestType ) {
                case HttpMethod.Get:
                    // data must already be a query string, such as the output of ToQueryString; an
                    // empty or null value sends the bare endpoint URL.
                    response = await client.GetAsync( new Uri( config.ApiMethod.AbsoluteUri + ( string.IsNullOrEmpty( data ) ? string.Empty : "?" + data ) ) ).ConfigureAwait( false );
                    break;
                case HttpMethod.Post:
                    var content = new StringContent( data, Encoding.UTF8, "application/json" );
                    response = await client.PostAsync( config.ApiMethod, content ).ConfigureAwait( false );
                    break;
                default:
                    throw new NotSupportedException();
            }

            // The body is returned whatever the HTTP status, so callers parse error replies as
            // well. ConfigureAwait(false) keeps the continuation off the caller's synchronization
            // context.
            return await response.Content.ReadAsStringAsync().ConfigureAwait( false );
        }
    }
}
