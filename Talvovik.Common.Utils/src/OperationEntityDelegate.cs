namespace Talvovik.Common.Utils
{
    using System;

    /// <summary>
    /// Represents a Function that returns some kind of argument and return bool parameter
    /// </summary>
    /// <typeparam name="Arg"></typeparam>
    /// <param name="argument"></param>
    /// <returns></returns>
    public delegate Boolean OperationEntityDelegate<Arg>(Arg argument);
}
