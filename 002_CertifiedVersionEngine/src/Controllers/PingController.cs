/*
 * Liveness endpoint: GET ping answers 204 No Content with an empty body.
 */
using Microsoft.AspNetCore.Mvc;

namespace CertifiedVersionEngine.Controllers
{
    public class PingController : Controller
    {
        [HttpGet]
        [Route("ping")]
        public IActionResult Ping() => new NoContentResult();
    }
}
