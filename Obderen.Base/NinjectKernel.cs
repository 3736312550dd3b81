/*
 * Holds one Ninject StandardKernel, created lazily on first access and shared by all callers.
 */
using System;

using Ninject;

namespace Obderen.Base
{
	public sealed class NinjectKernel
	{
		public static IKernel Instance
		{
			get
			{
				return lazy.Value;
			}
		}
		private NinjectKernel() {}

		private static readonly Lazy<IKernel> lazy =
			new Lazy<IKernel>(() => new StandardKernel());
	}
}
