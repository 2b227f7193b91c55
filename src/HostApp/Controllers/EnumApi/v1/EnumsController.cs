/*
 * Returns the display data of domain enums, one GET action per enum, each routed by its method
 * name under enumApi, as in enumApi/AlarmType. Every action delegates to the generic GetValueTexts
 * helper, which turns each defined member of the enum into a ValueText pair of number and display
 * text. GenderType is the only action whose name differs from its enum, Gender.
 */
using Core;
using Application;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;
using Domain.Dtos;
using Domain.Enums;

namespace HostApp.Controllers.EnumApi.v1
{
    /// <summary>
    /// 枚举数据访问接口
    /// </summary>
    [Route("enumApi/[action]")]
    public class EnumsController : ControllerBase
    {
        /// <summary>
        /// 预警类型
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<ValueText[]> AlarmType()
        {
            return GetValueTexts<AlarmType>();
        }
        /// <summary>
        /// 开锁方式
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<ValueText[]> UnlockType()
        {
            return GetValueTexts<UnlockType>();
        }

        /// <summary>
        /// 身份类型
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<ValueText[]> IdentityType()
        {
            return GetValueTexts<IdentityType>();
        }
        /// <summary>
        /// 性别
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<ValueText[]> GenderType()
        {
            // The route is enumApi/GenderType even though the enum is Gender, so renaming this
            // method changes the URL.
            return GetValueTexts<Gender>();
        }
        /// <summary>
        /// 数据变化类型
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<ValueText[]> DataChangeType()
        {
            return GetValueTexts<DataChangeType>();
        }

        /// <summary>
        /// 人脸采方案
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<ValueText[]> FaceScheme()
        {
            return GetValueTexts<FaceScheme>();
        }

        /// <summary>
        /// 房屋类型
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<ValueText[]> HouseType()
        {
            return GetValueTexts<HouseType>();
        }

        /// <summary>
        /// 审核状态
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<ValueText[]> AuditState()
        {
            return GetValueTexts<AuditState>();
        }

        /// <summary>
        /// 室内机预警类型
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<ValueText[]> IndoorAlarmType()
        {
            return GetValueTexts<IndoorAlarmType>();
        }
        /// <summary>
        /// 终端类型
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<ValueText[]> MachineType()
        {
            return GetValueTexts<MachineType>();
        }
        /// <summary>
        /// 电梯梯控方案
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<ValueText[]> ElevatorScope()
        {
            return GetValueTexts<ElevatorScope>();
        }

        /// <summary>
        /// 多媒体文件类型
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<ValueText[]> MediaType()
        {
            return GetValueTexts<MediaType>();
        }

        /// <summary>
        /// 契合程度
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<ValueText[]> FitDegree()
        {
            return GetValueTexts<FitDegree>();
        }



        /// <summary>
        /// The TEnum : Enum constraint fixes the enum at compile time for each action, and the
        /// members are read through reflection on every call, with no caching.
        /// </summary>
        private static ValueText[] GetValueTexts<TEnum>() where TEnum : Enum
        {
            // Enum.GetValues returns the defined members sorted by the unsigned magnitude of their
            // underlying values, so the output follows numeric order, not declaration order. For
            // an int-backed enum, GetHashCode equals the member's numeric value, so a member
            // declared as 3 yields Value 3.
            var items = Enum.GetValues(typeof(TEnum)).
                Cast<TEnum>().Select(item => new ValueText
                {
                    Value = item.GetHashCode(),
                    Text = item.GetDisplayName(),
                });

            // ToArray runs the lazy Select once; an enum with no members yields an empty array.
            return items.ToArray();
        }
    }
}
