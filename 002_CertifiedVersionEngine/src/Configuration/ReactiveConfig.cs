/*
 * Fixed product identifiers; the sub-product id is chosen once, at type initialization, from the
 * environment.
 */
using System;

namespace CertifiedVersionEngine.Configuration
{
    public static class ReactiveConfig
    {
        public static Guid ProductId { get; } = Guid.ParseExact("00000000-0000-0000-0000-000000000001", "D");

        private const string GaSubProductId = "00000000-0000-0000-0000-000000000002";
        private const string DevSubProductId = "00000000-0000-0000-0000-000000000003";

        /// <summary>
        /// Evaluated on the class's first use, so a later change to the environment variable has no
        /// effect.
        /// </summary>
        public static Guid SubProductId { get; } = Guid.ParseExact(HostEnvironment.IsDevelopmentEnvironment() ? DevSubProductId : GaSubProductId, "D");
    }
}
