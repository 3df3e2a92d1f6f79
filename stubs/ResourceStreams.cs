// Stand-in for the decoder of the hidden resource tables, which is not in the sources. No working
// decoder is written here: every call throws, so the tables that need it can't be read.
using System;
using System.IO;

internal static class ResourceStreams
{
    public static Stream ep(Stream stream)
    {
        throw new NotSupportedException("The resource table decoder is not part of the sources.");
    }
}
