// Stand-in replacement for the SqlSugar library: a condition put together piece by piece.
using System;
using System.Linq.Expressions;

namespace SqlSugar
{
    public class Expressionable
    {
        public static Expressionable<T> Create<T>() where T : class, new() => new Expressionable<T>();
        public static Expressionable<T, T2> Create<T, T2>() where T : class, new() where T2 : class, new() => new Expressionable<T, T2>();
    }
}
