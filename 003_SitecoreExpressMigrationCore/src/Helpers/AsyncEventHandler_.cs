/*
 * Defines event handler delegates that return Task, so code raising an event can await each
 * handler. The generic form is contravariant in its argument type.
 */
using System;
using System.Threading.Tasks;

namespace Sitecore.ExpressMigration.Core.Helpers
{
    public delegate Task AsyncEventHandler(object sender, EventArgs args);

    public delegate Task AsyncEventHandler<in T>(object sender, T args);
}
