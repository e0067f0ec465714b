/*
 * Progress report parsed from the native library's JSON: a percentage and an optional status
 * message.
 */
using System;

namespace BloomWebExportUI
{
    public struct AdBloomProgressData
    {
        public int progress0_100;
        public String message;
    }
}
