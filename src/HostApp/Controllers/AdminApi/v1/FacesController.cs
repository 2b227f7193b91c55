/*
 * Runs face detection on a posted base64 face image through FaceService and reports true once
 * detection completes, without returning its results.
 */
using Application.Houses;
using Application.LocalMqtts;
using Core;
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;

namespace HostApp.Controllers.AdminApi.v1
{
    public class FacesController : AdminApiController
    {
        [HttpPost]
        public async Task<ApiResult<bool>> Post(Base64Face base64Face, [FromServices] FaceService faceService) {

            await faceService.DetectFaceAsync(base64Face,100,100);

            return true;
        }

    }
}
