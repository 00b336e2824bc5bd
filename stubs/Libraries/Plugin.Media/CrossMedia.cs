// Stands in for Xam.Plugin.Media's CrossMedia (namespace Plugin.Media): the media picker of the
// device the app runs on.
using System;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        static readonly Lazy<IMedia> implementation = new Lazy<IMedia>(() => new MediaImplementation());

        public static IMedia Current => implementation.Value;
    }
}
