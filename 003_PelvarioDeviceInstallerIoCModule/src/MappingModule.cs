/*
 * Builds a single AutoMapper configuration for converting remote API DTOs, core models, local
 * storage entities and OCR results, and registers the resulting IMapper as a singleton.
 * ConfigureAutomapper calls CreateMapper while services are being registered, so the maps are
 * built once and every consumer shares one mapper. Only the type pairs declared in CreateMapper
 * are available; property names that match on both sides are copied without an explicit rule.
 */
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Pelvario.DeviceInstaller.Core.Entities;
using Pelvario.DeviceInstaller.Core.Models;
using Pelvario.DeviceInstaller.Core.OCR;
using Pelvario.DeviceInstaller.Services.Data.Local;
using Pelvario.DeviceInstaller.Services.Data.Remote;
using System;
using System.Collections.Generic;

namespace Pelvario.DeviceInstaller.IoC.Modules
{
    /// <summary>
    /// A module for easily configuring Automapper.
    /// </summary>
    public static class MappingModule
    {
        /// <summary>
        /// Used to configure the singleton instance of the IMapper.
        /// </summary>
        /// <param name="collection">The collection of services to use.</param>
        /// <returns>The collection of services we modified.</returns>
        public static IServiceCollection ConfigureAutomapper(this IServiceCollection collection)
        {
            // The mapper is created here, at registration time, rather than when it is first
            // resolved.
            return collection.AddSingleton<IMapper>(CreateMapper());
        }

        /// <summary>
        /// Creates the mapper configuration and intializes the AutoMapper object.
        /// </summary>
        private static IMapper CreateMapper()
        {
            var config = new MapperConfiguration(cfg =>
            {
                // Ignoring ActivationDate means mapping onto an existing entity leaves its stored
                // activation date unchanged.
                cfg.CreateMap<Account, AccountEntity>()
                    .ForMember(x => x.ActivationDate, c => c.Ignore());

                // The API names its fields AccountId and AccountName, so they are renamed
                // explicitly. ActivationDate and IsExpired have no source in the DTO and are left
                // as they are.
                cfg.CreateMap<AdsAccountDto, Account>()
                    .ForMember(x => x.Id, c => c.MapFrom(x => x.AccountId))
                    .ForMember(x => x.Name, c => c.MapFrom(x => x.AccountName))
                    .ForMember(x => x.ActivationDate, c => c.Ignore())
                    .ForMember(x => x.IsExpired, c => c.Ignore());

                cfg.CreateMap<Device, DeviceEntity>()
                    .ForMember(x => x.SoftwareVersion, c =>
                    {
                        // This precondition and the one below keep a null SoftwareVersion or an
                        // empty LastReportedIn from overwriting a value the target entity already
                        // holds.
                        c.PreCondition(x => x.SoftwareVersion != null);
                        c.MapFrom(x => x.SoftwareVersion);
                    })
                    .ForMember(x => x.LastReportedIn, c =>
                    {
                        c.PreCondition(x => x.LastReportedIn.HasValue);
                        c.MapFrom(x => x.LastReportedIn);
                    });

                // AssetName is set to null whenever InTest is true, and a null InTest counts as
                // false. For example, InTest = true with an asset named "Pump" gives a null
                // AssetName.
                cfg.CreateMap<AdsDeviceDto, Pelvario.DeviceInstaller.Core.Entities.Device>()
                    .ForMember(x => x.SerialNumber, c => c.MapFrom(x => x.AdsSerialNumber))
                    .ForMember(x => x.Model, c => c.MapFrom(x => x.ModelNumber))
                    .ForMember(x => x.AccountId, c => c.MapFrom(x => x.OwnerAccount.Id))
                    .ForMember(x => x.SoftwareVersion, c => c.MapFrom(x => x.FirmwareVersion))
                    .ForMember(x => x.AssetId, c => c.MapFrom(x => x.Asset.AssetId))
                    .ForMember(x => x.DeviceId, c => c.MapFrom(x => x.DeviceId))
                    .ForMember(x => x.AssetName, c => c.MapFrom(x => x.InTest.GetValueOrDefault() ? null : x.Asset.Name))
                    .ForMember(x => x.LastReportedIn, c =>
                    {
                        c.PreCondition(x => x.LastReportedIn.HasValue);
                        // The precondition skips the member when no time was reported, which keeps
                        // .Value from being read on an empty nullable. An offset time such as
                        // 10:00 at +02:00 is stored as 08:00 UTC.
                        c.MapFrom(x => x.LastReportedIn.Value.UtcDateTime);
                    })                   
                    .ForMember(x => x.LastResetDate, c =>
                    {
                        c.PreCondition(x => x.LastResetDate.HasValue);
                        c.MapFrom(x => x.LastResetDate.Value.UtcDateTime);
                    });

                // Search results carry no report time, so LastReportedIn is ignored and keeps its
                // existing or default value.
                cfg.CreateMap<DeviceSearchDto, Pelvario.DeviceInstaller.Core.Entities.Device>()
                    .ForMember(x => x.SerialNumber, c => c.MapFrom(x => x.SerialNumber))
                    .ForMember(x => x.Model, c => c.MapFrom(x => x.ModelNumber))
                    .ForMember(x => x.AccountId, c => c.MapFrom(x => x.AccountId))
                    .ForMember(x => x.SoftwareVersion, c => c.MapFrom(x => x.Firmware))
                    .ForMember(x => x.AssetName, c => c.MapFrom(x => x.AssetName))
                    .ForMember(x => x.Location, c => c.MapFrom(x => x.Location))
                    .ForMember(x => x.Side, c => c.MapFrom(x => x.Side))
                    .ForMember(x => x.LastReportedIn, c => c.Ignore())
                    .ForMember(x => x.AssetId, c => c.MapFrom(x => x.AssetId));

                cfg.CreateMap<SensorRouteDto, Pelvario.DeviceInstaller.Core.Entities.Sensor>()
                    .ForMember(x => x.SerialNumber, c => c.MapFrom(x => x.SensorSerial))
                    .ForMember(x => x.Model, c => c.MapFrom(x => x.Type))
                    .ForMember(x => x.SoftwareVersion, c => c.MapFrom(x => x.FirmwareVersion))
                    .ForMember(x => x.DeviceIdentifier, c => c.MapFrom(x => x.SensorReference))
                    .ForMember(x => x.SensorReadings, c =>
                    {
                        c.PreCondition(x => x.Value != null);
                        // The reading is parsed from the sensor type and the value's string form,
                        // and a missing Date is passed on as null. The precondition above guards
                        // both r.Value dereferences.
                        c.MapFrom(r => SensorReading.ParseAPIValues(r.Type, r.Value.Value.ToString(), r.Value.Date.HasValue ? r.Value.Date.Value.UtcDateTime : (DateTime?)null));
                    });

                // This open generic map makes every closed SensorReading<T> map to
                // SensorReadingEntity. SensorSerialNumber is ignored and left for the caller to
                // set.
                cfg.CreateMap(typeof(SensorReading<>), typeof(SensorReadingEntity))
                    .ForMember("SensorSerialNumber", x => { x.Ignore(); });

                // The reverse direction skips member mapping entirely and builds the reading
                // through SensorReading.Parse.
                cfg.CreateMap<SensorReadingEntity, SensorReading>().ConvertUsing((entity, reading) => SensorReading.Parse(entity));

                // These OCR maps rely only on matching property names, and the configuration is
                // never asserted valid. A renamed property therefore silently stops being copied.
                cfg.CreateMap<TextResult, ActualOcrResultDto>();
                cfg.CreateMap<TextBlock, RecognizedTextBlockDto>();
                cfg.CreateMap<TextLine, RecognizedTextBlockLineDto>();
                cfg.CreateMap<TextElement, RecognizedTextBlockLineElementDto>();
            });

            return config.CreateMapper();
        }
    }
}
