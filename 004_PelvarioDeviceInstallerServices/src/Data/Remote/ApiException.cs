namespace Pelvario.DeviceInstaller.Services.Data.Remote
{
    using System = global::System;

    /// <summary>
    /// Raised by the API clients for a response whose status is not a success (the interfaces' comments
    /// also call it SwaggerException). StatusCode is the HTTP status; Response is the body the server sent.
    /// </summary>
    public class ApiException : System.Exception
    {
        public int StatusCode { get; private set; }

        public string Response { get; private set; }

        public ApiException(string message, int statusCode, string response, System.Exception innerException)
            : base(message + "\n\nStatus: " + statusCode + "\nResponse: \n" + response, innerException)
        {
            StatusCode = statusCode;
            Response = response;
        }
    }
}
