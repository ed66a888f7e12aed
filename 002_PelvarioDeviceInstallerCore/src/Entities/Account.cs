/*
 * Plain account record; every property is virtual, so a derived type can override any of them.
 */
using System;

namespace Pelvario.DeviceInstaller.Core.Entities
{
    public class Account
    {
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual DateTime ActivationDate { get; set; }
        public virtual bool IsExpired { get; set; }
    }
}
