/*
 * Supplies a License whose LicenseKey is always the fixed text Free. It keeps the non-null type
 * given at construction and releases nothing on Dispose.
 */
using System;
using System.ComponentModel;
using System.Security;
using System.Security.Cryptography;

namespace P2ADataLinq.Licensing
{
    internal class aux_license : License
    {
        private Type theType;

        public aux_license(Type inType)
        {
            if (inType == null)
            {
                throw new NullReferenceException("bomb");
            }
            this.theType = inType;
        }

		public override string LicenseKey
		{
			get
			{
				return "Free";
			}
		}

        public override void Dispose()
        {
        }
    }
}
