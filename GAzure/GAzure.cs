using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.Azure.Storage.Blob;
using Microsoft.Identity.Client;
using Microsoft.Identity.Client.Extensions.Msal;
using Microsoft.Azure.Storage.DataMovement;

#pragma warning disable CS4014 // Call is not awaited, execution of the current method continues before the call is completed

[assembly:InternalsVisibleTo("GAzureUnitTest")]

namespace GAzure
{
	public class Account
	{
		public string Email { get; set; }
		public bool Active { get; set; }
		public DateTime CreatedDate { get; set; }
		public IList<string> Roles { get; set; }
	}

	/// <summary>
	/// Holds the names MSAL's cache helper needs to store the token cache: a file under the user
	/// root directory, plus keychain and Linux keyring entries.
	/// </summary>
	internal static class TokenCacheConfig
	{
		/// <summary>
		/// Cache file name
		/// </summary>
		public const string CacheFileName = "bloomce_msal_cache.txt";

		/// <summary>
		/// Cache directory
		/// </summary>
		public static readonly string CacheDir = Path.Combine(MsalCacheHelper.UserRootDirectory, "BloomCE");

		/// <summary>
		/// Service and account names under which the token is stored in the keychain.
		/// </summary>
		public const string KeyChainServiceName = "bloomce_msal_service";
		public const string KeyChainAccountName = "bloomce_msal_account";

		/// <summary>
		/// These values are used for a Linux keychain.
		/// </summary>
		public const string LinuxKeyRingSchema = "com.bloomce.devtools.tokencache";
		public const string LinuxKeyRingCollection = MsalCacheHelper.LinuxKeyRingDefaultCollection;
		public const string LinuxKeyRingLabel = "MSAL token\tcache for all BloomCE dev tool apps.";
		public static readonly KeyValuePair<string, string> LinuxKeyRingAttr1 = new KeyValuePair<string, string>("Version", "1");
		public static readonly KeyValuePair<string, string> LinuxKeyRingAttr2 = new KeyValuePair<string, string>("ProductGroup", "BloomCE");

		/// <summary>
		/// Runs on first access to a static readonly field such as CacheDir. Reading only the const
		/// fields never triggers it, since consts are inlined at the call site.
		/// </summary>
		static TokenCacheConfig()
		{
			// Ensure cache directory exists
			if (!Directory.Exists(CacheDir))
			{
				// Also creates any missing parent directories.
				Directory.CreateDirectory(CacheDir);
			}
		}
	}
}
