/*
 * Shared helper that throws when an operation targets a user object that does not exist.
 */
namespace Garvivik.Client
{
    using System;
    using JetBrains.Annotations;

    public static class Errors
    {
        /// <summary>
        /// "=&gt; halt" marks the method as never returning to analyzers.
        /// </summary>
        [ContractAnnotation("=> halt")]
        public static void UserDataNotExists([InvokerParameterName] string paramName) =>
            throw new InvalidOperationException($@"操作対象のオブジェクト '{paramName}' が存在しません。");
    }
}
