/*
 * Declares internal generic delegates whose fourth argument is passed by ref; the second adds a
 * fifth argument.
 */
using System.Web.Http;

/// <summary>
/// 以下是方法委托定义
/// </summary>
/// <typeparam name="TResult"></typeparam>
/// <returns></returns>
internal delegate TResult RefFunc<T1, T2, T3, T4, TResult>(T1 arg1, T2 arg2, T3 arg3, ref T4 arg4);
internal delegate TResult RefFuncWithArg<T1, T2, T3, T4, T5, TResult>(T1 arg1, T2 arg2, T3 arg3, ref T4 arg4, T5 arg5);
