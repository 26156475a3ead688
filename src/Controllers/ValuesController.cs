/*
 * A Web API controller for api/values. Get returns two fixed strings and Post, Put and Delete
 * accept their input without acting on it.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;

namespace AutomationStudioAPI.Controllers
{
    public class ValuesController : ApiController
    {
        // GET api/values
        public IEnumerable<string> Get()
        {
            return new string[] { "value1", "value2" };
        }

        // GET api/values/5
        public string Get(string id)
        {
            // The same text is returned whatever id is requested.
            return "10";
        }

        // POST api/values
        public void Post([FromBody]string value)
        {
        }

        // PUT api/values/5
        public void Put(int id, [FromBody]string value)
        {
        }

        // DELETE api/values/5
        public void Delete(int id)
        {
        }
    }
}
