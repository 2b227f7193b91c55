/*
 * Stores and changes the face record of a house and keeps the house's entrance machines in step
 * with it over local MQTT. Each write path saves to the database first, then pushes a
 * Face_AddOrUpdate or Face_Delete message to the device ids that GetTargetIdsAsync collects for
 * the house. The public AddAsync draws a fresh nonzero FaceId and refuses a second face for the
 * same house. When the Baidu network is available, it also compares a visitor's face with the
 * stored ID card image. SetFaceForHanwangAsync instead upserts with a caller-supplied FaceId and
 * skips both checks.
 */
using CloudModel;
using Application.BaiduAis;
using Application.LocalMqtts;
using Domain;
using Domain.Enums;
using Domain.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using QMapper;
using System;
using System.Linq;
using System.Threading.Tasks;
using WebApiClientCore;

namespace Application.Houses
{
    public class FaceService : SqlDbContextService<Face>
    {
        private readonly LocalMqttService mqttService;
        private readonly IBaidubceFaceApi baidubceFaceApi;
        private readonly ILogger<FaceService> logger;
        private readonly BaiduceNetwork baiduceNetwork;

        public FaceService(
            SqlDbContext db,
            IBaidubceFaceApi baidubceFaceApi,
            ILogger<FaceService> logger,
            BaiduceNetwork baiduceNetwork,
            LocalMqttService mqttService) : base(db)
        {
            this.baidubceFaceApi = baidubceFaceApi;
            this.logger = logger;
            this.baiduceNetwork = baiduceNetwork;
            this.mqttService = mqttService;
        }

        /// <summary>
        /// 添加人脸
        /// </summary>
        private async Task<Face> AddAsync(Face model)
        {
            // Only one face per house is allowed; this check runs before the Baidu comparison, so
            // a duplicate never costs a remote call.
            if (await this.Db.Face.AnyAsync(item => item.HouseId == model.HouseId))
            {
                throw new ArgumentException(Resx.faceCountLimit);
            }
            // Any rejection throws here, before anything is saved, so a rejected face leaves no
            // row and sends no message.
            await this.ValidateFaceMatchAsync(model);
            // An id given by the caller is kept; otherwise a new Guid16 string becomes the key.
            model.Id = model.Id.NullThen(Guid16.NewGuid16().ToString());
            this.Db.Face.Add(model);
            await this.Db.SaveChangesAsync();

            // Devices are told only after SaveChangesAsync has returned, so they are not sent a
            // face the database failed to store.
            var targetIds = await this.GetTargetIdsAsync(model.HouseId);
            var message = new LocalMqttMessage
            {
                Data = model,
                Type = LocalMessageType.Face_AddOrUpdate
            };
            await this.mqttService.PushAsync(message, targetIds);
            return model;
        }

        /// <summary>
        /// 验证人脸一致性
        /// </summary>
        private async Task ValidateFaceMatchAsync(Face model)
        {
            // With the Baidu network unavailable, every face passes without comparison.
            if (this.baiduceNetwork.IsAvailable == false)
            {
                return;
            }

            var house = await this.Db.House.Where(item => item.Id == model.HouseId)
                .Select(item => new { item.CitizenshipImageBase64, item.HouseType })
                .FirstOrDefaultAsync();

            // Only visitor houses are compared; an unknown house id gives null here and, like
            // every other house type, skips the check.
            if (house?.HouseType == HouseType.Visitors)
            {
                if (house.CitizenshipImageBase64.IsNullOrEmpty())
                {
                    throw new ArgumentException(Resx.invalid_visitor_idcard_image);
                }

                var matchImages = new MatchImages
                {
                    FaceImage1 = new MatchImageItem(house.CitizenshipImageBase64, FaceType.IDCARD),
                    FaceImage2 = new MatchImageItem(model.Data, FaceType.LIVE)
                };

                try
                {
                    var result = await this.baidubceFaceApi.MatchAsync(matchImages);
                    // A null response passes, while a response with no result or a score under 70
                    // fails, e.g. 69.9 is rejected and 70 is accepted.
                    if (result != null && (result.Result == null || result.Result.Score < 70))
                    {
                        throw new ArgumentException(Resx.face_not_match);
                    }
                }
                catch (Exception ex) when (!(ex is ArgumentException))
                {
                    // Errors other than the mismatch ArgumentException are logged and swallowed,
                    // so a failing Baidu call still lets the face be added.
                    this.logger.LogError(ex, "人脸检测异常");
                }
            }
        }

        /// <summary>
        /// 添加人脸
        /// </summary>
        public async Task<Face> AddAsync(string houseId, FaceInput input, string id = null)
        {
            // The id passed in is kept through the private AddAsync; null lets that method
            // generate one.
            var model = new Face { Id = id };
            Map.AsMap(input).To(model);
            model.HouseId = houseId;
            // Assigned after the mapping, so a value mapped from the input never survives; the id
            // is drawn until unused.
            model.FaceId = await this.GetFaceIdForHanwangAsync();

            return await this.AddAsync(model);
        }

        /// <summary>
        /// 检测人脸是否合格
        /// </summary>
        public async Task DetectFaceAsync(Base64Face base64Face, int minFaceWigth = 100, int minFaceHeight = 100)
        {
            // As in ValidateFaceMatchAsync, detection is skipped entirely when the network is
            // unavailable.
            if (this.baiduceNetwork.IsAvailable == false)
            {
                return;
            }

            var image = new DetectImage(base64Face.Base64);
            var response = await this.baidubceFaceApi.DetectAsync(image).HandleAsDefaultWhenException();
            // A null response, which is what the wrapped call yields instead of throwing, lets the
            // face pass unchecked.
            if (response == null)
            {
                return;
            }
            var result = response.Result;
            if (result == null || result.face_num == 0)
            {
                throw new ArgumentException(Resx.no_face);
            }
            // Exactly one face must be found: a null result or zero faces throws no_face, two or
            // more throw multiple_faces_detected.
            if (result.face_num != 1)
            {
                throw new ArgumentException(Resx.multiple_faces_detected);
            }
            var item = result.face_list[0];
            // Width and height must both reach their minimum; with the defaults, a 120 by 90 face
            // fails on its height.
            if (item.location.width < minFaceWigth || item.location.height < minFaceHeight)
            {
                throw new ArgumentException(Resx.face_is_too_small);
            }
        }

        /// <summary>
        /// 更新过期时间
        /// </summary>
        /// <param name="id"></param>
        /// <param name="expiredData"></param>
        /// <param name="data">面容数据</param>
        /// <returns></returns>
        public async Task<bool> UpdateAsync(string id, DateTime? expiredData, string data = null)
        {
            var model = await this.Db.Face.FindAsync(id);
            if (model == null)
            {
                // An unknown id returns false without saving or pushing anything.
                return false;
            }
            model.ExpiredData = expiredData;
            model.LastModifyTime = DateTime.Now;
            // Null data keeps the stored image, so a call with only an expiry changes just the
            // time fields.
            if (data != null)
            {
                model.Data = data;
            }
            var result = await this.Db.SaveChangesAsync();

            var targetIds = await this.GetTargetIdsAsync(model.HouseId);
            var message = new LocalMqttMessage
            {
                Data = model,
                Type = LocalMessageType.Face_AddOrUpdate
            };
            // The message is pushed even when SaveChangesAsync reports no changed rows; only the
            // return value reflects that count.
            await this.mqttService.PushAsync(message, targetIds);
            
            return result > 0;
        }

        /// <summary>
        /// 删除人脸
        /// </summary>
        public async Task<int> DeleteAsync(string id)
        {
            // The entity returned by RemoveAsync supplies the HouseId used below to find which
            // devices must drop the face.
            var model = await this.Db.Face.RemoveAsync(id);
            var result = await this.Db.SaveChangesAsync();

            var targetIds = await this.GetTargetIdsAsync(model.HouseId);
            // Devices receive only the id wrapped in a DeleteKey, not the face data.
            var message = new LocalMqttMessage
            {
                Data = new DeleteKey(id),
                Type = LocalMessageType.Face_Delete
            };
            await this.mqttService.PushAsync(message, targetIds);

            return result;
        }

        /// <summary>
        /// 获取韩旺人脸Id
        /// </summary>
        /// <returns></returns>
        public async Task<uint> GetFaceIdForHanwangAsync()
        {
            // Candidates are drawn until one is nonzero and not held by any stored face, so zero
            // is never returned.
            var faceId = CreateFaceId();
            while (faceId == 0 || await this.Db.Face.AnyAsync(item => item.FaceId == faceId))
            {
                faceId = CreateFaceId();
            }
            return faceId;
        }

        /// <summary>
        /// 获取韩旺人脸Id
        /// </summary>
        /// <returns></returns>
        internal static uint CreateFaceId()
        {
            // The signed hash of a new GUID string is reinterpreted as uint, so negative hashes
            // become large values; collisions are possible, which is why GetFaceIdForHanwangAsync
            // checks the database.
            return (uint)Guid.NewGuid().ToString().GetHashCode();
        }

        /// <summary>
        /// 给韩旺设置人脸
        /// </summary>
        /// <param name="face"></param>
        /// <returns></returns>
        public async Task<bool> SetFaceForHanwangAsync(FaceInputForHanwang face)
        {
            // Upsert keyed on HouseId: the first face found for the house is overwritten, or a new
            // one is created when none exists.
            var model = await this.Db.Face.Where(item => item.HouseId == face.HouseId).FirstOrDefaultAsync();
            if (model == null)
            {
                model = new Face
                {
                    Id = Guid16.NewGuid16().ToString(),
                    CreateTime = DateTime.Now,
                    LastModifyTime = DateTime.Now,
                    Data = face.Data,
                    FaceId = face.FaceId,
                    ExpiredData = face.ExpiredData,
                    HouseId = face.HouseId
                };
                this.Db.Face.Add(model);
            }
            else
            {
                model.LastModifyTime = DateTime.Now;
                model.Data = face.Data;
                // This FaceId comes from the caller and is stored as given, without the uniqueness
                // loop of GetFaceIdForHanwangAsync.
                model.FaceId = face.FaceId;
                model.ExpiredData = face.ExpiredData;
            }

            await this.Db.SaveChangesAsync();
            var localMessage = new LocalMqttMessage<Face>
            {
                Data = model,
                Type = LocalMessageType.Face_AddOrUpdate
            };
            var targetIds = await this.GetTargetIdsAsync(face.HouseId);
            await this.mqttService.PushAsync(localMessage, targetIds);
            // Returns true whenever it completes; failures surface only as exceptions.
            return true;
        }

        /// <summary>
        /// Collects the entrance machines tied to the house directly, plus the ids from
        /// RoomEntranceMachine rows sharing a RoomStructId with the house's rooms.
        /// </summary>
        private async Task<string[]> GetTargetIdsAsync(string houseId)
        {
            var deviceIds = await this.Db.HouseEntranceMachine
                .Where(item => item.HouseId == houseId)
                .Select(item => item.EntranceMachineId)
                .ToArrayAsync();

            // This query is not run here; it executes synchronously when the ToArray below
            // enumerates the concatenation.
            var roomDeviceIds = this.Db.HouseRoom
                .Where(item => item.HouseId == houseId)
                .Join(this.Db.RoomEntranceMachine,
                hr => hr.RoomStructId,
                rm => rm.RoomStructId,
                (hr, rm) => rm.Id);

            return deviceIds.Concat(roomDeviceIds).ToArray();
        }
    }
}
