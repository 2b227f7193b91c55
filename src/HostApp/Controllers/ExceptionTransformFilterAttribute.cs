/*
 * Rewrites selected exceptions from controller actions into ArgumentException subtypes with
 * readable messages. A DbUpdateException whose inner SqliteException carries a recognised extended
 * error code is replaced, and so is any HttpRequestException. Every other exception passes through
 * untouched. ExceptionHandled is never set, so later exception handling still runs, now on the
 * rewritten exception.
 */
using System;
using System.Net.Http;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace HostApp.Controllers
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    internal class ExceptionTransformFilterAttribute : Attribute, IExceptionFilter, IOrderedFilter
    {
        /// <summary>
        /// The largest possible Order puts this filter after every other ordered filter in the
        /// sorted filter list.
        /// </summary>
        public int Order => int.MaxValue;

        public void OnException(ExceptionContext context)
        {
            if (context.Exception is DbUpdateException dbUpdateException)
            {
                // A DbUpdateException with an unrecognised inner error is left as it is. When one
                // is replaced, the original becomes the wrapper's inner exception.
                if (SqlDataException.IsMatch(dbUpdateException, out var message) == true)
                {
                    context.Exception = new SqlDataException(message, dbUpdateException);
                }
            }
            else if (context.Exception is HttpRequestException httpRequestException)
            {
                context.Exception = new RemoteApiException(httpRequestException);
            }
        }

        private class RemoteApiException : ArgumentException
        {
            /// <summary>
            /// Uses the inner exception's message when there is one, falling back to the request
            /// exception's own message.
            /// </summary>
            public RemoteApiException(HttpRequestException ex) : base(ex.InnerException?.Message ?? ex.Message)
            {
            }
        }

        private class SqlDataException : ArgumentException
        {
            public SqlDataException(string message, DbUpdateException dbUpdateException) : base(message, dbUpdateException)
            {
            }

            public static bool IsMatch(DbUpdateException dbUpdateException, out string? message)
            {
                if (dbUpdateException.InnerException is SqliteException sqliteException)
                {
                    // Each matched code sets a Resx message and returns true. An inner exception
                    // that is not a SqliteException, or any other code, ends with a null message
                    // and false.
                    if (sqliteException.SqliteExtendedErrorCode == 1555)
                    {
                        message = Resx.duplicate_id;
                        return true;
                    }
                    else if (sqliteException.SqliteExtendedErrorCode == 2067)
                    {
                        message = Resx.duplicate_value;

                        // Trace: a message ending in "failed: T.C'." has " T.C'." after its last
                        // colon, and cutting at the first quote leaves " T.C". The result is the
                        // duplicate_value text, a colon, then " T.C" with its leading space kept.
                        // With no colon, only the resource text is used; with no quote, the whole
                        // tail is appended.
                        var messageSpan = sqliteException.Message.AsSpan();
                        var index = messageSpan.LastIndexOf(':');
                        if (index >= 0)
                        {
                            messageSpan = messageSpan.Slice(index + 1);
                            var index2 = messageSpan.IndexOf('\'');
                            if (index2 >= 0)
                            {
                                messageSpan = messageSpan.Slice(0, index2);
                            }
                            message = $"{message}:{messageSpan.ToString()}";
                        }
                        return true;
                    }
                    else if (sqliteException.SqliteExtendedErrorCode == 787)
                    {
                        message = Resx.foreign_ke__does_not_exist;
                        return true;
                    }
                }

                message = null;
                return false;
            }
        }
    }
}
