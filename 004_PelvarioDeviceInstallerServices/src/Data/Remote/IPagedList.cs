/*
 * Read-only view of one page of remote results: the items plus two counts typed as nullable int,
 * so an absent count reads as null rather than as zero.
 */
using System;
using Newtonsoft.Json;

namespace Pelvario.DeviceInstaller.Services.Data.Remote {

#pragma warning disable 108 // Disable "CS0108 '{derivedDto}.ToJson()' hides inherited member '{dtoBase}.ToJson()'. Use the new keyword if hiding was intended." when an all-of definition has a custom discriminator
    using System = global::System;
    using System.Collections.Generic;

    public interface IPagedList<T>
    {
        System.Nullable<int> Count { get; }

        System.Nullable<int> Total { get; }

        System.Collections.Generic.ICollection<T> Items { get; }
    }

}

#pragma warning restore  108
