/*
 * Uploads image files to the backend as multipart form posts and deletes them by id, reporting
 * rough progress through OnProgressChanged. Each UploadAsync opens the file's image stream, raises
 * fixed progress steps and hands the stream to PostFileAsync inside the retry helper. A
 * transformed file can also upload its source file afterwards, linked by ParentId. PostFileAsync
 * turns failures into FileNotUploadedException and rethrows cancellations. When the server reports
 * a missing user, it recreates the cached user and posts again.
 */
using Acr.UserDialogs;
using MvvmCross.Platform.Platform;
using Renrador.Mobile.Core.Exceptions;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Model;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Renrador.Mobile.Core.Services
{
    public class FileUploadManager : IFileUploadManager
    {
        private readonly IFilesSwaggerClient _filesSwaggerClient;
        private readonly IServerDataHolder _serverDataHolder;
        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;
        private readonly ILocalizeService _localizeService;
        private readonly IPhotoEnumerator _photoEnumerator;
        private readonly MvvmCross.Platform.Platform.IMvxJsonConverter _mvxJsonConverter;
        private readonly IMvxTrace _mvxTrace;
        /// <summary>
        /// Counts no-user responses for every post this instance makes. PostFileAsync posts again
        /// only while the count after incrementing is below 4, so the first three such responses
        /// are retried.
        /// </summary>
        private int _retryCountCreateUserOnFileRegistration;
        /// <summary>
        /// Raised with fixed percentages (1, 25, 50, 85, 100) at set points in the flow, not in
        /// proportion to the bytes sent.
        /// </summary>
        public event EventHandler<FileUploadProgress> OnProgressChanged;

        public FileUploadManager(IAppSettings appSettings,
            IServerDataHolder serverDataHolder,
            IFilesSwaggerClient filesSwaggerClient,
            IUserDialogs userDialogs,
            ILocalizeService localizeService,
            IPhotoEnumerator photoEnumerator, 
            MvvmCross.Platform.Platform.IMvxJsonConverter mvxJsonConverter,
            IMvxTrace mvxTrace)
        {
            _filesSwaggerClient = filesSwaggerClient;
            _serverDataHolder = serverDataHolder;
            _appSettings = appSettings;
            _userDialogs = userDialogs;
            _localizeService = localizeService;
            _photoEnumerator = photoEnumerator;
            _mvxJsonConverter = mvxJsonConverter;
            _mvxTrace = mvxTrace;
        }

        public async Task DeleteAsync(string fileId, CancellationToken cancellationToken)
        {
            try
            {
                // Any failure left after the helper's retries is only traced, so callers cannot
                // tell whether the file was removed.
                await TaskRetryExtensions.OperationWithBasicRetryAsync(TaskRetryExtensions.ToFunc(() =>
                    _filesSwaggerClient.ByFileIdByUserIdDeleteAsync(fileId, _appSettings.UserId)));
            }
            catch (Exception ex)
            {
                _mvxTrace.Trace(MvvmCross.Platform.Platform.MvxTraceLevel.Error, nameof(FileUploadManager), $"DeleteFileFromServer: " + ex.ToString());
            }
        }

        public async Task<bool> UploadAsync(TransformedFileInfo fi, bool withParent, CancellationToken cancellationToken)
        {
            OnProgressChanged?.Invoke(this, new FileUploadProgress { Progress = 1 });
            // The stream is disposed when this block ends, after the post completes, so every
            // attempt inside the retry helper reuses the same open stream.
            using (var fileStream = await fi.GetImageStreamAsync())
            {
                if (fileStream == null)
                {
                    // A null stream ends the upload with false before any post, and progress stays
                    // at 1.
                    return false;
                }
                OnProgressChanged?.Invoke(this, new FileUploadProgress { Progress = 25 });
                // With withParent, the original file's FileId is sent as ParentId. Without it, no
                // ParentId field is sent.
                string parentId = withParent ? fi.FileInfo.FileId : null;
                OnProgressChanged?.Invoke(this, new FileUploadProgress { Progress = 50 });
                _mvxTrace.Trace(MvvmCross.Platform.Platform.MvxTraceLevel.Diagnostic, 
                    nameof(FileUploadManager), $"RegisterPostAsync FileId {fi.CompositeId}");
                // The transformed file is posted under its CompositeId, not the original FileId.
                await TaskRetryExtensions.OperationWithBasicRetryAsync(TaskRetryExtensions.ToFunc(() =>
                            PostFileAsync(fi.CompositeId, fi.FileName, parentId, fileStream, cancellationToken)));
            }
            OnProgressChanged?.Invoke(this, new FileUploadProgress { Progress = 85 });
            if (withParent)
            {
                // The original file is then uploaded through the other overload, which raises its
                // own 1-to-100 sequence. Listeners therefore see progress start over before the
                // final 100 here, and a false result from that upload is passed up.
                if(!await UploadAsync(fi.FileInfo, cancellationToken))
                {
                    return false;
                }
            }
            OnProgressChanged?.Invoke(this, new FileUploadProgress { Progress = 100 });
            return true;
        }

        /// <summary>
        /// Follows the same steps as the overload above but posts the file under its own FileId
        /// with no ParentId.
        /// </summary>
        public async Task<bool> UploadAsync(IFileInfo fi, CancellationToken cancellationToken)
        {
            OnProgressChanged?.Invoke(this, new FileUploadProgress { Progress = 1 });
            using (var fileStream = await fi.GetImageStreamAsync())
            {
                if (fileStream == null)
                {
                    return false;
                }
                OnProgressChanged?.Invoke(this, new FileUploadProgress { Progress = 25 });
                
                OnProgressChanged?.Invoke(this, new FileUploadProgress { Progress = 50 });
                _mvxTrace.Trace(MvvmCross.Platform.Platform.MvxTraceLevel.Diagnostic, nameof(FileUploadManager), $"RegisterPostAsync FileId {fi.FileId}");
                await TaskRetryExtensions.OperationWithBasicRetryAsync(TaskRetryExtensions.ToFunc(() =>
                            PostFileAsync(fi.FileId, fi.FileName, null, fileStream, cancellationToken)));
                OnProgressChanged?.Invoke(this, new FileUploadProgress { Progress = 100 });
                return true;
            }
        }

        async Task PostFileAsync(string fileId, string fileName, 
            string parentId, Stream fileStream, CancellationToken cancellationToken)
        {
            // A new HttpClient is created and disposed for every attempt, including retries and
            // the no-user repost.
            using (HttpClient httpClient = new HttpClient())
            {
                using (MultipartFormDataContent multipartFormDataContent = new MultipartFormDataContent())
                {
                    // The stream is sent from its start, so a retry posts the whole file again;
                    // this and Length need a seekable stream.
                    fileStream.Position = 0;
                    multipartFormDataContent.Add(new StreamContent(fileStream), "UploadedFile", fileName);
                    AddStringContent(multipartFormDataContent, "Id", fileId);
                    AddStringContent(multipartFormDataContent, "Name", fileName);
                    // Length is read from the stream, so a 2048-byte image sends the text 2048.
                    AddStringContent(multipartFormDataContent, "Length", fileStream.Length.ToString());
                    // This is the id AppSettings creates on construction when none is stored.
                    AddStringContent(multipartFormDataContent, "UserId", _appSettings.UserId);
                    if (!string.IsNullOrEmpty(parentId))
                    {
                        AddStringContent(multipartFormDataContent, "ParentId", parentId);
                    }
                    try
                    {
                        // The token cancels the request, and a cancellation surfaces as one of the
                        // exceptions handled below.
                        using (HttpResponseMessage response = await httpClient.PostAsync(_appSettings.BackendApiUrl + "/api/v1.6/Files",
                                                                                multipartFormDataContent, cancellationToken))
                        {
                            if (!response.IsSuccessStatusCode)
                            {
                                var responseText = await response.Content.ReadAsStringAsync();
                                // The error body is first checked by plain text search. Only a
                                // body containing the flag name is parsed as
                                // UploadFileExceptionResponseViewModel and raised as a
                                // SwaggerException, so the handler below can inspect it.
                                if (responseText.Contains("isNoUserException"))
                                {
                                    var exceptionResponse = _mvxJsonConverter.DeserializeObject<UploadFileExceptionResponseViewModel>(responseText);
                                    throw new SwaggerException<UploadFileExceptionResponseViewModel>(
                                        "", 0, "", null, exceptionResponse, null);
                                }
                                // This is thrown inside the try, so the general handler below
                                // catches it, traces it and wraps it in a new
                                // FileNotUploadedException.
                                throw new FileNotUploadedException(response.ReasonPhrase);
                            }
                            _mvxTrace.Trace(MvvmCross.Platform.Platform.MvxTraceLevel.Diagnostic, nameof(FileUploadManager), 
                                $"PostFileAsync FileId {fileId}");
                        }
                    }
                    catch (TaskCanceledException tEx)
                    {
                        // TaskCanceledException derives from OperationCanceledException, so it
                        // must be caught first. Both are rethrown as cancellations instead of
                        // reaching the general handler, which would turn them into upload
                        // failures.
                        _mvxTrace.Trace(MvvmCross.Platform.Platform.MvxTraceLevel.Diagnostic,
                            $"{nameof(FileUploadManager)}.{nameof(PostFileAsync)}", "Uploads has aboarted");
                        throw new TaskCanceledException(tEx.Message, tEx);
                    }
                    catch (OperationCanceledException tEx)
                    {
                        _mvxTrace.Trace(MvvmCross.Platform.Platform.MvxTraceLevel.Diagnostic,
                            $"{nameof(FileUploadManager)}.{nameof(PostFileAsync)}", "Uploads has aboarted");
                        throw new OperationCanceledException(tEx.Message, tEx);
                    }
                    catch (SwaggerException<UploadFileExceptionResponseViewModel> swEx)
                    {
                        // When the no-user flag is false, or the retry limit is passed, the file is
                        // not uploaded.
                        if (swEx.Result.IsNoUserException)
                        {
                            _retryCountCreateUserOnFileRegistration++;
                            if (_retryCountCreateUserOnFileRegistration < 4)
                            {
                                // Waits one second, recreates the user from the cached copy if one
                                // exists, then posts the same file again with the same stream.
                                await Task.Delay(1000);
                                var user = await _serverDataHolder.GetCachedUserAsync();
                                if(user != null)
                                {
                                    await _serverDataHolder.CreateUpdateUserAsync(user);
                                }
                                // Exceptions from this nested post leave the method as the nested
                                // call raised them, because the handlers of this try do not catch
                                // errors thrown inside a catch block.
                                await this.PostFileAsync(fileId, fileName, parentId, fileStream, cancellationToken);
                                return;
                            }
                        }

                        // Also reached for a Swagger error whose body does not set the no-user
                        // flag.
                        throw new FileNotUploadedException(swEx.Message, swEx);
                    }
                    catch (Exception ex)
                    {
                        _mvxTrace.Trace(MvvmCross.Platform.Platform.MvxTraceLevel.Error, $"{nameof(FileUploadManager)}.{nameof(PostFileAsync)}", ex.Message);
                        
                        // Any other failure, such as a network error, becomes
                        // FileNotUploadedException with the original as its inner exception.
                        throw new FileNotUploadedException(ex.Message, ex);
                    }
                }
            }
        }

        private void AddStringContent(MultipartFormDataContent multiForm, string name,
                                string value, MediaTypeHeaderValue contentType = null)
        {
            // StringContent sets a text/plain content type by default, and assigning the null
            // default removes that header from the part.
            StringContent strCont = new StringContent(value);
            strCont.Headers.ContentType = contentType;
            // The name is passed already wrapped in double quotes, so Id is given as "Id".
            multiForm.Add(strCont, string.Format("\"{0}\"", name));
        }
    }
}
