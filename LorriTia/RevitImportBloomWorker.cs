/*
 * Runs a point-cloud import through the native library for Revit, in a desktop variant and a web
 * variant. Each class registers two native callbacks, then sends the import options serialized as
 * JSON. The finish callback fills importedDataDoc with the imported data and the native document
 * handle. A zero handle means no result yet: the desktop variant polls until the handle is
 * non-zero, while the web variant returns as soon as the request call does. btn_Import_Click races
 * the import against a cancellation token and hands back the shared importedDataDoc.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Threading;


namespace DrariDor
{
    public class RevitImportDesktop
    {
        private delegate void C_ImportFinishRevNav_CB(IntPtr adoc, String serializedImportOptions);
        private delegate void C_AdProgressData_CB(String serializedProgressData);

        public delegate void ProgressCB(String serializedProgressData);
        public RevitImportedDataDoc importedDataDoc;
        public ProgressCB m_progressCB;

        /// <summary>
        /// The delegates are kept in fields, so the garbage collector does not collect them while
        /// native code still holds their function pointers.
        /// </summary>
        private C_ImportFinishRevNav_CB m_importFinishCB;
        private C_AdProgressData_CB m_importProgressCB;

        /// <summary>
        /// call back to tell Revit that AceCore returned from ETBloom and has its result ready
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

        public RevitImportDesktop()
        {
            // importedDataDoc is a struct field, so Reset changes it in place and leaves the
            // handle at zero.
            importedDataDoc.Reset();
        }

        /// <summary>
        /// Native code calls this once the import is finished. The data is stored before the
        /// handle, because the polling loop stops as soon as the handle is non-zero.
        /// </summary>
        private void c_importFinishRevNav_cb(IntPtr adoc, String serializedImportOptions)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            RevitImportedData importedData = serializer.Deserialize<RevitImportedData>(serializedImportOptions);
            importedDataDoc.importedData = importedData;
            importedDataDoc.m_adoc = adoc;
        }
        private void c_importProgressBar_cb(String serializedProgressData)
        {
            // If m_progressCB was never set, this call throws a NullReferenceException when
            // progress arrives.
            m_progressCB(serializedProgressData);
        }

        private Task<RevitImportedDataDoc> import_pointcloud(RevitImportOptions revitImportOptions)
        {
            // The handle is reset first, so a handle from an earlier import cannot end this
            // import's wait.
            importedDataDoc.Reset();

            m_importFinishCB = c_importFinishRevNav_cb;
            m_importProgressCB = c_importProgressBar_cb;
            AdBloomRevNav_set_cb(m_importFinishCB, m_importProgressCB);

            return Task.Run(() =>
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                AdBloomRevNav_tell_bloomce_request_import(serializer.Serialize(revitImportOptions));
                // The loop checks once a second (1000 ms) and only ends when the finish callback
                // has stored a non-zero handle. Returning the struct hands the caller a copy.
                while (importedDataDoc.m_adoc == (IntPtr)0)
                    System.Threading.Thread.Sleep(1000);
                return importedDataDoc;
            });
        }

        /// <summary>
        /// Cancellation completes tcs as cancelled. If the import wins the WhenAny, its result
        /// completes tcs instead. Otherwise awaiting tcs throws TaskCanceledException, and the
        /// import task keeps running in the background.
        /// </summary>
        private async Task<RevitImportedDataDoc> LongRunningOperationWithCancellationTokenAsync(RevitImportOptions revitImportOptions, CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<RevitImportedDataDoc>();
            cancellationToken.Register(() => tcs.TrySetCanceled());

            var task = import_pointcloud(revitImportOptions);

            if (task == await Task.WhenAny(task, tcs.Task))
            {
                var result = await task;
                tcs.TrySetResult(result);
            }

            return await tcs.Task;
        }
        public async Task<RevitImportedDataDoc> btn_Import_Click(RevitImportOptions revitImportOptions, CancellationTokenSource cancellationTokenSource)
        {
            // This task spins on the token without pausing and only ends once cancellation is
            // requested.
            var cancellationTask = Task.Run(() =>
            {
                do
               { }
                while(false == cancellationTokenSource.IsCancellationRequested);
            });

            try
            {
                // On success the result is returned at once, without awaiting the spinning task.
                return await LongRunningOperationWithCancellationTokenAsync(revitImportOptions,cancellationTokenSource.Token);
            }
            catch (TaskCanceledException)
            {
                Console.WriteLine("Task\twas\tcancelled");
            }

            // Only reached after cancellation. The spinning task has then ended, and the caller
            // gets importedDataDoc as it stands, with handle zero if the finish callback has not
            // run.
            await cancellationTask;
            return importedDataDoc;
        }
    }

    public class RevitImportWeb
    {
        
        private delegate void C_ImportFinishRevNav_CB(IntPtr adoc, String serializedImportOptions);
        private delegate void C_AdProgressData_CB(String serializedProgressData);

        public delegate void ProgressCB(String serializedProgressData);
        public RevitImportedDataDoc importedDataDoc;
        public ProgressCB m_progressCB;

        private C_ImportFinishRevNav_CB m_importFinishCB;
        private C_AdProgressData_CB m_importProgressCB;

        /// <summary>
        /// call back to tell Revit that AceCore returned from ETBloom and has its result ready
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

        public RevitImportWeb()
        {
            importedDataDoc.Reset();
        }

        private void c_importFinishRevNav_cb(IntPtr adoc, String serializedImportOptions)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            RevitImportedData importedData = serializer.Deserialize<RevitImportedData>(serializedImportOptions);
            importedDataDoc.importedData = importedData;
            importedDataDoc.m_adoc = adoc;
        }
        private void c_importProgressBar_cb(String serializedProgressData)
        {
            m_progressCB(serializedProgressData);
        }

        /// <summary>
        /// Registers the same callbacks as the desktop variant but does not wait on the handle.
        /// </summary>
        private Task<RevitImportedDataDoc> import_pointcloud(RevitImportOptions revitImportOptions)
        {
            importedDataDoc.Reset();

            m_importFinishCB = c_importFinishRevNav_cb;
            m_importProgressCB = c_importProgressBar_cb;
            AdBloomRevNav_set_cb(m_importFinishCB, m_importProgressCB);

            return Task.Run(() =>
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                AdBloomRevNav_tell_bloomce_request_import(serializer.Serialize(revitImportOptions));
                // This returns the field as it is when the request call comes back. The handle is
                // zero unless the finish callback ran before that moment.
                return importedDataDoc;
            });
        }

        private async Task<RevitImportedDataDoc> LongRunningOperationWithCancellationTokenAsync(RevitImportOptions revitImportOptions, CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<RevitImportedDataDoc>();
            cancellationToken.Register(() => tcs.TrySetCanceled());

            var task = import_pointcloud(revitImportOptions);

            if (task == await Task.WhenAny(task, tcs.Task))
            {
                var result = await task;
                tcs.TrySetResult(result);
            }

            return await tcs.Task;
        }

            /// <summary>
            /// Follows the same cancellation race as the desktop variant.
            /// </summary>
            public async Task<RevitImportedDataDoc> btn_Import_Click(RevitImportOptions revitImportOptions, CancellationTokenSource cancellationTokenSource)
        {
            var cancellationTask = Task.Run(() =>
            {
                do
               { }
                while(false == cancellationTokenSource.IsCancellationRequested);
            });


            try
            {
                return await LongRunningOperationWithCancellationTokenAsync(revitImportOptions,cancellationTokenSource.Token);
            }
            catch (TaskCanceledException)
            {
                Console.WriteLine("Task\twas\tcancelled");
            }

            await cancellationTask;
            return importedDataDoc;
        }
    }
        
    public struct RevitImportedData
    {
        /// <summary>
        /// These counts and placement values come from the JSON the finish callback deserializes.
        /// </summary>
        public Int32 NumDwg;
        public Int32 NumPointCloud;
        public double eastwest;
        public double northSouth;
        public double elevation;
        public double angle;

        public void Reset()
        {
            NumDwg = 0;
            NumPointCloud = 0;
            eastwest = northSouth = elevation = angle = 0;
        }
    }
    public struct RevitImportedDataDoc
    {
        /// <summary>
        /// A zero handle means no import result has arrived yet.
        /// </summary>
        public IntPtr m_adoc;
        public RevitImportedData importedData;

        public void Reset()
        {
            m_adoc = (IntPtr)0;
            importedData.Reset();
        }
    }
    /// <summary>
    /// The token pasted for a web import. Reset empties both values, which is the state that marks
    /// an invalid paste.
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
