/*
 * Reads the "error" and "error_description" fields from a JSON error body, given either as a raw
 * string or as the content of a Refit ApiException. A field that is absent leaves its property
 * null.
 */
using Newtonsoft.Json.Linq;
using Refit;
using System;

namespace TorleLin.Data.MyAccount
{
    public class ErrorResult
    {        
        string _RawJson;
        public string Error { get; set; }
        public string ErrorDescription { get; set; }

        public ErrorResult(string json)
        {
            _RawJson = json;
            var obj = JObject.Parse(json);
            Error = obj.SelectToken("error")?.Value<string>();
            ErrorDescription = obj.SelectToken("error_description")?.Value<string>();
        }

        public ErrorResult(Refit.ApiException ex)
        {
            // Unlike the string constructor, any parse failure here is swallowed, so a non-JSON or
            // null body yields an object whose properties are all null.
            try
            {
                _RawJson = ex.Content;
                var obj = JObject.Parse(_RawJson);
                Error = obj.SelectToken("error")?.Value<string>();
                ErrorDescription = obj.SelectToken("error_description")?.Value<string>();
            }
            catch(Exception)
            {
                // couldn't parse result
            }            
        }
    }
}
