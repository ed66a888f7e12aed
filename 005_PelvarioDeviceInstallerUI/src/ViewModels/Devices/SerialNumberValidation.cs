namespace Pelvario.DeviceInstaller.UI.ViewModels.Devices
{
    /// <summary>
    /// What a scanned barcode must be: a unit serial (Default), a sensor serial, a battery serial,
    /// or a unit or sensor serial (DeviceSerial).
    /// </summary>
    public enum SerialNumberValidation
    {
        Default,
        Sensor,
        Battery,
        DeviceSerial
    }
}
