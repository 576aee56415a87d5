/*
 * Gives ApiClient a GET of the server's product record, whose Version LicenseManager.GetVersion
 * returns.
 */
using System.Net.Http;
using System.Threading.Tasks;
using LicenseManagement.Neo4j.DtoModel;
using Newtonsoft.Json;

namespace LicenseManagement.ApiClient.Product
{
    /// <summary>
    /// The server's product calls: the released version of a product.
    /// </summary>
    public static class ProductClient
    {
        public static async Task<ProductDto> FetchProductAsync(this ApiClient client, string productName)
        {
            // BaseUrl was trimmed of its trailing slash in ApiClient's constructor, so this forms
            // an absolute address and the client's BaseAddress is not used.
            string url = $"{client.BaseUrl}/Product/{productName}";
            using (HttpResponseMessage response = await client.Client.GetAsync(url).ConfigureAwait(false))
            {
                string responseText = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                // The body is read whatever the status code; an empty body or a JSON null gives
                // null here.
                return JsonConvert.DeserializeObject<ProductDto>(responseText);
            }
        }
    }
}
