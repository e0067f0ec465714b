/*
 * Imports data through the native AdBloom library using two P/Invoke entry points: one registers a
 * finish callback and a progress callback, the other sends the import options serialized as JSON.
 * The finish callback deserializes the returned JSON counts and stores them, together with a
 * native document handle, in a NavisImportedDataDoc field that the importing task reads.
 * NavisImportDesktop's task polls that field until the handle is nonzero, while NavisImportWeb's
 * task returns right after sending the request. In both, btn_Import_Click races the task against
 * the cancellation token, so cancelling ends the await even while the import is still running.
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.Navisworks.Api;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Threading;


namespace NavisworksBloom
{
    public class NavisImportDesktop
    {
        /// <summary>
        /// The native side calls this on completion with a document handle and the JSON text of the
        /// imported counts.
        /// </summary>
        private delegate void C_ImportFinishRevNav_CB(IntPtr adoc, String serializedImportOptions);
        private delegate void C_AdProgressData_CB(String serializedProgressData);

        /// <summary>
        /// Receives each progress message as the raw JSON text passed from native code.
        /// </summary>
        public delegate void ProgressCB(String serializedProgressData);
        /// <summary>
        /// Written by the finish callback and read by the import task. Because it is a struct, each
        /// return of it hands out a copy of its state at that moment.
        /// </summary>
        public NavisImportedDataDoc importedDataDoc;
        public ProgressCB m_progressCB;

        /// <summary>
        /// Kept in fields so the delegates stay reachable while native code holds their function
        /// pointers. A delegate held by nothing else can be garbage collected, leaving native code
        /// with a dead pointer.
        /// </summary>
        private C_ImportFinishRevNav_CB m_importFinishCB;
        private C_AdProgressData_CB m_importProgressCB;

        /// <summary>
        /// call back to tell Navisworks that AceCore returned from ETBloom and has its result ready
        /// </summary>
        /// <param name="_c_importFinishRevNav_cb"></param>
        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void AdBloomRevNav_set_cb([MarshalAs(UnmanagedType.FunctionPtr)] C_ImportFinishRevNav_CB _c_importFinishRevNav_cb, [MarshalAs(UnmanagedType.FunctionPtr)] C_AdProgressData_CB _C_AdProgressData_CB);

        /// <summary>
        /// ask ACECore for ETBloom (Electron) to import. The result will be handled by the call-back function.
        /// </summary>
        /// <param name="serializedImportOptions"></param>
        [DllImport("AdBloom.dll", CharSet=CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void AdBloomRevNav_tell_bloomce_request_import(String serializedImportOptions);

        public NavisImportDesktop()
        {
            importedDataDoc.Reset();
        }

        /// <summary>
        /// Parses JSON such as {"NumDwg":2,"NumCyl":0,"NumPointCloud":1} into the counts. The
        /// handle is written after the counts because the wait loop treats a nonzero handle as
        /// completion.
        /// </summary>
        private void c_importFinishRevNav_cb(IntPtr adoc, String serializedImportOptions)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            NavisImportedData importedData = serializer.Deserialize<NavisImportedData>(serializedImportOptions);
            importedDataDoc.importedData = importedData;
            importedDataDoc.m_adoc = adoc;
        }
        /// <summary>
        /// Forwards each native progress message unchanged. m_progressCB must be assigned before an
        /// import starts, since it is invoked without a null check.
        /// </summary>
        private void c_importProgressBar_cb(String serializedProgressData)
        {
            m_progressCB(serializedProgressData);
        }

        private Task<NavisImportedDataDoc> import_pointcloud(NavisImportOptions navisImportOptions)
        {
            // Clears the handle so the loop below does not end on a value left over from an
            // earlier import.
            importedDataDoc.Reset();

            m_importFinishCB = c_importFinishRevNav_cb;
            m_importProgressCB = c_importProgressBar_cb;
            // The callbacks are registered before the request is sent, so the request's completion
            // and progress reach this instance.
            AdBloomRevNav_set_cb(m_importFinishCB, m_importProgressCB);

            return Task.Run(() =>
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                AdBloomRevNav_tell_bloomce_request_import(serializer.Serialize(navisImportOptions));
                // Polls once per second until the finish callback sets a nonzero handle. There is
                // no timeout, so this task ends only when native code reports completion.
                while (importedDataDoc.m_adoc == IntPtr.Zero)
                    System.Threading.Thread.Sleep(1000);
                return importedDataDoc;
            });
        }

        /// <summary>
        /// Races the import task against a TaskCompletionSource that the token cancels.
        /// </summary>
        private async Task<NavisImportedDataDoc> LongRunningOperationWithCancellationTokenAsync(NavisImportOptions navisImportOptions, CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<NavisImportedDataDoc>();
            // If the token is already cancelled, Register runs this callback at once, so tcs is
            // cancelled before the race starts.
            cancellationToken.Register(() => tcs.TrySetCanceled());

            var task = import_pointcloud(navisImportOptions);

            // When the import wins, awaiting it rethrows any fault from it. TrySetResult is used
            // because cancellation may already have completed tcs, in which case the cancellation
            // stands.
            if (task == await Task.WhenAny(task, tcs.Task))
            {
                var result = await task;
                tcs.TrySetResult(result);
            }

            // On cancellation this await throws TaskCanceledException. The import task itself is
            // not stopped and keeps running.
            return await tcs.Task;
        }
        /// <summary>
        /// On success returns the imported document. On cancellation it logs to the console and
        /// returns whatever the callback has stored so far, which is the reset state if the finish
        /// callback has not run.
        /// </summary>
        public async Task<NavisImportedDataDoc> btn_Import_Click(NavisImportOptions navisImportOptions, CancellationTokenSource cancellationTokenSource)
        {
            // Spins without sleeping until cancellation is requested. It is awaited only on the
            // cancellation path, where the request is already set and the loop exits.
            var cancellationTask = Task.Run(() =>
            {
                do
               { }
                while(false == cancellationTokenSource.IsCancellationRequested);
            });

            try
            {
                return await LongRunningOperationWithCancellationTokenAsync(navisImportOptions,cancellationTokenSource.Token);
            }
            catch (TaskCanceledException)
            {
                Console.WriteLine("Task\twas\tcancelled");
            }

            await cancellationTask;
            return importedDataDoc;
        }
    }

    /// <summary>
    /// Same callback and cancellation setup as NavisImportDesktop, but its import task does not
    /// wait for the finish callback.
    /// </summary>
    public class NavisImportWeb
    {
        
        private delegate void C_ImportFinishRevNav_CB(IntPtr adoc, String serializedImportOptions);
        private delegate void C_AdProgressData_CB(String serializedProgressData);

        public delegate void ProgressCB(String serializedProgressData);
        public NavisImportedDataDoc importedDataDoc;
        public ProgressCB m_progressCB;

        private C_ImportFinishRevNav_CB m_importFinishCB;
        private C_AdProgressData_CB m_importProgressCB;

        /// <summary>
        /// call back to tell Navisworks that AceCore returned from ETBloom and has its result ready
        /// </summary>
        /// <param name="_c_importFinishRevNav_cb"></param>
        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void AdBloomRevNav_set_cb([MarshalAs(UnmanagedType.FunctionPtr)] C_ImportFinishRevNav_CB _c_importFinishRevNav_cb, [MarshalAs(UnmanagedType.FunctionPtr)] C_AdProgressData_CB _C_AdProgressData_CB);

        /// <summary>
        /// ask ACECore for ETBloom (Electron) to import. The result will be handled by the call-back function.
        /// </summary>
        /// <param name="serializedImportOptions"></param>
        [DllImport("AdBloom.dll", CharSet=CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void AdBloomRevNav_tell_bloomce_request_import(String serializedImportOptions);

        public NavisImportWeb()
        {
            importedDataDoc.Reset();
        }

        private void c_importFinishRevNav_cb(IntPtr adoc, String serializedImportOptions)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            NavisImportedData importedData = serializer.Deserialize<NavisImportedData>(serializedImportOptions);
            importedDataDoc.importedData = importedData;
            importedDataDoc.m_adoc = adoc;
        }
        private void c_importProgressBar_cb(String serializedProgressData)
        {
            m_progressCB(serializedProgressData);
        }

        private Task<NavisImportedDataDoc> import_pointcloud(NavisImportOptions navisImportOptions)
        {
            importedDataDoc.Reset();

            m_importFinishCB = c_importFinishRevNav_cb;
            m_importProgressCB = c_importProgressBar_cb;
            AdBloomRevNav_set_cb(m_importFinishCB, m_importProgressCB);

            return Task.Run(() =>
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                AdBloomRevNav_tell_bloomce_request_import(serializer.Serialize(navisImportOptions));
                // Returns a copy taken right after the request call returns. The handle and counts
                // reflect the finish callback only if it ran before then; otherwise they hold the
                // reset values.
                return importedDataDoc;
            });
        }

        private async Task<NavisImportedDataDoc> LongRunningOperationWithCancellationTokenAsync(NavisImportOptions navisImportOptions, CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<NavisImportedDataDoc>();
            cancellationToken.Register(() => tcs.TrySetCanceled());

            var task = import_pointcloud(navisImportOptions);

            if (task == await Task.WhenAny(task, tcs.Task))
            {
                var result = await task;
                tcs.TrySetResult(result);
            }

            return await tcs.Task;
        }

            /// <summary>
            /// Because the import task here does not wait, it normally wins the race unless
            /// cancellation comes first.
            /// </summary>
            public async Task<NavisImportedDataDoc> btn_Import_Click(NavisImportOptions navisImportOptions, CancellationTokenSource cancellationTokenSource)
        {
            var cancellationTask = Task.Run(() =>
            {
                do
               { }
                while(false == cancellationTokenSource.IsCancellationRequested);
            });


            try
            {
                return await LongRunningOperationWithCancellationTokenAsync(navisImportOptions,cancellationTokenSource.Token);
            }
            catch (TaskCanceledException)
            {
                Console.WriteLine("Task\twas\tcancelled");
            }

            await cancellationTask;
            return importedDataDoc;
        }
    }
        
    /// <summary>
    /// Counts of imported items per kind, filled from the callback's JSON by matching member names.
    /// </summary>
    public struct NavisImportedData
    {
        public Int32 NumDwg;
        public Int32 NumCyl;
        public Int32 NumPointCloud;

        public void Reset()
        {
            NumDwg = 0;
            NumCyl = 0;
            NumPointCloud = 0;
        }
    }
    /// <summary>
    /// Pairs the native document handle with its counts. A zero handle marks that no import has
    /// finished since the last Reset.
    /// </summary>
    public struct NavisImportedDataDoc
    {
        public IntPtr m_adoc;
        public NavisImportedData importedData;

        public void Reset()
        {
            m_adoc = IntPtr.Zero;
            importedData.Reset();
        }
    }
    /// <summary>
    /// Holds a url and an sas string. Reset sets both to empty strings rather than null.
    /// </summary>
    public struct AdBloomWebToken
    {
        public String url;
        public String sas;
        public void Reset()
        {
            url = "";
            sas = "";
        }
    }
}
