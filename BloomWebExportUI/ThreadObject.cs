/*
 * Runs the native export off the UI thread and relays its callbacks. _do_export registers two
 * delegates with the native library, then calls the export on a pool thread with the token as
 * JSON. The native side reports progress through one delegate, which forwards to m_progressCB, and
 * the result through the other, which stores it in exportResult.
 * LongRunningOperationWithCancellationTokenAsync races that task against a TaskCompletionSource
 * completed by the cancellation token. btn_Click wraps the race and turns a cancellation into a
 * return of the current exportResult.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Web.Script.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace BloomWebExportUI
{
    public class ThreadObject
	{
        /// <summary>
        /// Signature the owner supplies through m_progressCB to receive raw progress JSON.
        /// </summary>
        public delegate void ProgressCB(string serializedProgressData);

		//----------------------------------------------------
		// This part is for the native (extern-C) call: the callback
		// that will receive 
		//    string serializedImportOptions from the extern-C call
		//----------------------------------------------------
        // declare the same delegate with String parameter for the native code to call
        delegate void C_ImportFinish_CB(String serializedImportOptions);
        delegate void C_ProgressData_CB(String serializedProgressData);

        #region Native Functions
        [DllImport("BloomWebExport.dll", CallingConvention = CallingConvention.Cdecl)]// the native code calls as cdecl
        static extern private void BloomWebExporter_set_cb([MarshalAs(UnmanagedType.FunctionPtr)]C_ImportFinish_CB _c_importFinish_cb,
			[MarshalAs(UnmanagedType.FunctionPtr)]C_ProgressData_CB _C_ProgressData_CB); 
			
        /// <summary>
        /// Sends the options as an ANSI string. _do_export ignores the string this returns.
        /// </summary>
        [DllImport("BloomWebExport.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]// the native code calls as stdcall
        [return: MarshalAs(UnmanagedType.LPStr)]
        static extern private string BloomWebExporter_export([MarshalAs(UnmanagedType.LPStr)]String sjson_ImportOptions);
        #endregion

        /// <summary>
        /// Written by the finish callback on the thread the native code calls it from, and read by
        /// the export task after the native call returns.
        /// </summary>
        public ExportResult exportResult;
        /// <summary>
        /// Must be set before exporting, because c_importProgressBar_cb calls it without a null
        /// check.
        /// </summary>
        public ProgressCB m_progressCB;
        /// <summary>
        /// The delegates passed to native code are kept in fields so they stay reachable, and are
        /// not collected, while the library may still call them.
        /// </summary>
        private C_ImportFinish_CB m_importFinishCB;
        private C_ProgressData_CB m_importProgressCB;
        public ThreadObject() { exportResult.Reset(); }

        private void c_importFinish_cb(String serializedExportResult)
        {
            // deserialize the export result;
            JavaScriptSerializer js = new JavaScriptSerializer();
            exportResult = js.Deserialize<ExportResult>(serializedExportResult);
        }

        private void c_importProgressBar_cb(String serializedProgressData)
        {
            m_progressCB(serializedProgressData);
        }

        private Task<ExportResult> _do_export(AdBloomWebToken bloomToken)
        {
            // Resetting first means a run whose finish callback never fires returns an empty
            // filename, not an earlier result.
            exportResult.Reset();

            m_importFinishCB = c_importFinish_cb;
            m_importProgressCB = c_importProgressBar_cb;
            // Registration happens on the calling thread before Task.Run, so both callbacks are in
            // place before the export starts.
            BloomWebExporter_set_cb(m_importFinishCB, m_importProgressCB);
            return Task.Run(() =>
            {
                //------------------------------------------------
                // Serialize the import options to pass to the C++ native-world
                //------------------------------------------------
                JavaScriptSerializer js = new JavaScriptSerializer();
                // Unlike the temp-file copy in MainApp, this serialization includes sas.
                String serializedImportOptions = js.Serialize(bloomToken);
                BloomWebExporter_export(serializedImportOptions);
                // Holds whatever the finish callback stored during the native call, or the reset
                // value if it stored nothing.
                return exportResult;

            });
        }

        private async Task<ExportResult> LongRunningOperationWithCancellationTokenAsync(
            AdBloomWebToken bloomToken, CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<ExportResult>();

            // If the token is already cancelled, TrySetCanceled runs at once and tcs wins the race
            // below.
            cancellationToken.Register(() => tcs.TrySetCanceled());


            var task = _do_export(bloomToken);

            // If the export finishes first, awaiting it rethrows any exception, and its result is
            // copied into tcs. If tcs wins, the final await throws TaskCanceledException while the
            // export task keeps running.
            if (await Task.WhenAny(task, tcs.Task) == task)
            {
                var result = await task;

                tcs.TrySetResult(result);
            }
              
            return await tcs.Task;
        }

        public async Task<ExportResult> btn_Click(AdBloomWebToken bloomToken, CancellationTokenSource cancellationTokenSource)
        {
            // Occupies a pool thread that polls IsCancellationRequested until cancellation is
            // requested.
            var cancellationTask = Task.Run(() =>
            {
                while (!cancellationTokenSource.IsCancellationRequested)
                    ;
            });

            try
            {
                return await LongRunningOperationWithCancellationTokenAsync(bloomToken, cancellationTokenSource.Token);
                
            }
            catch (TaskCanceledException)
            {
                Console.WriteLine("Task\twas\tcancelled");
                // Cancellation has already been requested here, so the polling loop ends and this
                // await completes.
                await cancellationTask;
                // Returns this object's exportResult, which is the reset value unless the finish
                // callback has already stored a result.
                return exportResult;
            }
        }
    }
}
