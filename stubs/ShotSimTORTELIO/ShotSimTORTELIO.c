/*
 * Stand-in for the native trajectory library ShotSimTORTELIO ("ShotSimTORTELIO.dll"), which the
 * middleware (003, TrajectoryModelService) calls through P/Invoke. The real library is not part of
 * this repository; this is a plain stand-in, not its model. It exports exactly the functions that
 * 003_TORTELIOMiddleware/src/Models/TrajectoryModelStructs.cs imports, with the struct layouts
 * declared there (emx arrays of doubles, struct0_T with 37 doubles, struct1_T with 28 arrays).
 *
 * Model: a point-mass ball (mass 45.93 g, diameter 42.67 mm) with drag and Magnus lift, spin that
 * decays through a moment coefficient, air density from temperature, pressure, humidity and
 * altitude, gravity from latitude, no wind; integrated with RK4 at a fixed step of 0.01 s until
 * the ball comes back to the launch height (the last point is interpolated onto y = 0).
 * No bounce or roll: total = carry, and the bounce/roll metrics stay 0.
 *
 * Units in: speed mph, pitch/yaw/roll rates rpm (pitch = backspin, positive yaw curves the ball to
 * +z, roll = rifle spin about the launch direction), elevation and azimuth deg (positive azimuth
 * toward +z), temperature degF, pressure inHg (sea-level reading), humidity %, altitude ft,
 * latitude deg (longitude is not used).
 * Units out: axes x downrange, y up, z right; t s; positions yd, velocities yd/s, accelerations
 * yd/s^2; tx..tz rad, txd..tzd rad/s, txdd..tzdd rad/s^2 (spin angle, rate, rate change);
 * spd/spdRel mph; spn rpm; elev deg (path angle); cl, cd, cm, srp (spin ratio), re (Reynolds).
 * A launch with no forward speed, or with a value that is not a number, gives an empty table.
 */
#include <math.h>
#include <stdbool.h>
#include <stdlib.h>
#include <string.h>

typedef struct {
	double *data;
	int *size;
	int allocatedSize;
	int numDimensions;
	bool canFreeData;
} emxArray_real_T;

typedef struct {
	double shotid, speed, angle, spin, total, carry, peaky, anglecarry, devcarry, devtotal;
	double icarryout, itotalout, speedcarry, spincarry, timecarry, nbounces, firstbounce;
	double totalbounce, speedroll, spinroll, nosliproll, slip, totalroll, peakx, peakangle;
	double npeakangle, totalbnr, window85Ht, window85LR, window85Target, ratio85, landAngleZ;
	double landAngleX, aeroid, grndid, ix, totalUSGA;
} struct0_T;

#define NCOLS 28
/* Column order of the arrays in struct1_T. */
enum { T, X, Y, Z, XD, YD, ZD, XDD, YDD, ZDD, TX, TY, TZ, TXD, TYD, TZD, TXDD, TYDD, TZDD,
	SPD, SPDREL, SPN, CL, CD, CM, SRP, RE, ELEV };

typedef struct {
	double angIX;
	int nPts;
	emxArray_real_T *col[NCOLS];
} struct1_T;

typedef struct {
	struct1_T data[1];
	int size[2];
} emxArray_struct1_T_1x1;

typedef struct {
	struct1_T data[1];
	int size[1];
} b_emxArray_struct1_T_1x1;

#if defined(_WIN32)
#define EXPORT __declspec(dllexport)
#else
#define EXPORT __attribute__((visibility("default")))
#endif

/* ---- emx arrays ---- */

static emxArray_real_T *emxInit_real_T(void)
{
	emxArray_real_T *a = calloc(1, sizeof(emxArray_real_T));
	a->numDimensions = 1;
	a->size = calloc(1, sizeof(int));
	a->canFreeData = true;
	return a;
}

static void emxSetLength_real_T(emxArray_real_T *a, int n)
{
	if (n > a->allocatedSize) {
		double *d = calloc((size_t)n, sizeof(double));
		if (a->data != NULL) {
			memcpy(d, a->data, sizeof(double) * (size_t)a->allocatedSize);
			if (a->canFreeData)
				free(a->data);
		}
		a->data = d;
		a->allocatedSize = n;
		a->canFreeData = true;
	}
	a->size[0] = n;
	for (int i = 1; i < a->numDimensions; i++)
		a->size[i] = 1;
}

EXPORT void emxFree_real_T(emxArray_real_T **pEmxArray)
{
	if (pEmxArray == NULL || *pEmxArray == NULL)
		return;
	if ((*pEmxArray)->canFreeData)
		free((*pEmxArray)->data);
	free((*pEmxArray)->size);
	free(*pEmxArray);
	*pEmxArray = NULL;
}

EXPORT emxArray_real_T *emxCreateWrapper_real_T(double *data, int rows, int cols)
{
	emxArray_real_T *a = calloc(1, sizeof(emxArray_real_T));
	a->numDimensions = 2;
	a->size = calloc(2, sizeof(int));
	a->size[0] = rows;
	a->size[1] = cols;
	a->data = data;
	a->allocatedSize = rows * cols;
	a->canFreeData = false;
	return a;
}

EXPORT emxArray_real_T *emxCreate_real_T(int rows, int cols)
{
	emxArray_real_T *a = calloc(1, sizeof(emxArray_real_T));
	a->numDimensions = 2;
	a->size = calloc(2, sizeof(int));
	a->size[0] = rows;
	a->size[1] = cols;
	a->allocatedSize = rows * cols;
	a->data = calloc(a->allocatedSize > 0 ? (size_t)a->allocatedSize : 1, sizeof(double));
	a->canFreeData = true;
	return a;
}

EXPORT void emxDestroyArray_real_T(emxArray_real_T *emxArray)
{
	emxFree_real_T(&emxArray);
}

/* ---- struct1_T ---- */

EXPORT void emxInitStruct_struct1_T(struct1_T *pStruct)
{
	for (int c = 0; c < NCOLS; c++)
		pStruct->col[c] = emxInit_real_T();
}

EXPORT void emxFreeStruct_struct1_T(struct1_T *pStruct)
{
	for (int c = 0; c < NCOLS; c++)
		emxFree_real_T(&pStruct->col[c]);
}

EXPORT void emxFree_struct1_T_1x1(emxArray_struct1_T_1x1 *emxArray)
{
	int n = emxArray->size[0] * emxArray->size[1];
	for (int i = 0; i < n && i < 1; i++)
		emxFreeStruct_struct1_T(&emxArray->data[i]);
}

EXPORT void emxDestroy_b_emxArray_struct1_T_1x1(b_emxArray_struct1_T_1x1 *emxArray)
{
	for (int i = 0; i < emxArray->size[0] && i < 1; i++)
		emxFreeStruct_struct1_T(&emxArray->data[i]);
}

EXPORT void ShotSimTORTELIO_initialize(void)
{
}

EXPORT void ShotSimTORTELIO_terminate(void)
{
}

/* ---- flight ---- */

#define MPS_PER_MPH 0.44704
#define M_PER_YD 0.9144
#define RAD_PER_S_PER_RPM (2.0 * M_PI / 60.0)
#define DEG (180.0 / M_PI)
#define DT 0.01
#define MAX_TIME 60.0

static const double ballMass = 0.04593;
static const double ballRadius = 0.021335;

typedef struct {
	double rho, mu, g;
} Air;

/* state: position (m), velocity (m/s), spin angle (rad), spin (rad/s) */
typedef struct {
	double p[3], v[3], a[3], w[3];
} State;

typedef struct {
	double acc[3], wdot[3], speed, spin, cl, cd, cm, srp, re;
} Forces;

static void forces(const Air *air, const State *s, Forces *f)
{
	double area = M_PI * ballRadius * ballRadius;
	double v = sqrt(s->v[0] * s->v[0] + s->v[1] * s->v[1] + s->v[2] * s->v[2]);
	double w = sqrt(s->w[0] * s->w[0] + s->w[1] * s->w[1] + s->w[2] * s->w[2]);
	double q = 0.5 * air->rho * v * v;

	f->speed = v;
	f->spin = w;
	f->srp = v > 0 ? ballRadius * w / v : 0;
	f->cd = 0.171 + 0.62 * f->srp;
	f->cl = fmin(0.35, 1.6 * f->srp);
	f->cm = 0.014 * f->srp;
	f->re = air->rho * v * 2.0 * ballRadius / air->mu;

	/* lift along (w x v) / |w x v| */
	double l[3] = { s->w[1] * s->v[2] - s->w[2] * s->v[1],
		s->w[2] * s->v[0] - s->w[0] * s->v[2],
		s->w[0] * s->v[1] - s->w[1] * s->v[0] };
	double ln = sqrt(l[0] * l[0] + l[1] * l[1] + l[2] * l[2]);
	for (int i = 0; i < 3; i++) {
		double drag = v > 0 ? -q * area * f->cd * s->v[i] / v : 0;
		double lift = ln > 0 ? q * area * f->cl * l[i] / ln : 0;
		f->acc[i] = (drag + lift) / ballMass;
	}
	f->acc[1] -= air->g;

	/* spin decay: torque cm * q * A * r against the spin, inertia 0.4 m r^2 */
	double wdot = -f->cm * q * area * ballRadius / (0.4 * ballMass * ballRadius * ballRadius);
	for (int i = 0; i < 3; i++)
		f->wdot[i] = w > 0 ? wdot * s->w[i] / w : 0;
}

static void deriv(const Air *air, const State *s, State *d)
{
	Forces f;
	forces(air, s, &f);
	for (int i = 0; i < 3; i++) {
		d->p[i] = s->v[i];
		d->v[i] = f.acc[i];
		d->a[i] = s->w[i];
		d->w[i] = f.wdot[i];
	}
}

static void axpy(State *out, const State *s, const State *d, double h)
{
	const double *sv = (const double *)s, *dv = (const double *)d;
	double *ov = (double *)out;
	for (int i = 0; i < 12; i++)
		ov[i] = sv[i] + h * dv[i];
}

static void rk4(const Air *air, State *s, double h)
{
	State k1, k2, k3, k4, tmp;
	deriv(air, s, &k1);
	axpy(&tmp, s, &k1, h / 2);
	deriv(air, &tmp, &k2);
	axpy(&tmp, s, &k2, h / 2);
	deriv(air, &tmp, &k3);
	axpy(&tmp, s, &k3, h);
	deriv(air, &tmp, &k4);
	double *sv = (double *)s;
	const double *a = (double *)&k1, *b = (double *)&k2, *c = (double *)&k3, *e = (double *)&k4;
	for (int i = 0; i < 12; i++)
		sv[i] += h / 6 * (a[i] + 2 * b[i] + 2 * c[i] + e[i]);
}

/* One table row from a state. */
static void row(const Air *air, double t, const State *s, double *r)
{
	Forces f;
	forces(air, s, &f);
	r[T] = t;
	for (int i = 0; i < 3; i++) {
		r[X + i] = s->p[i] / M_PER_YD;
		r[XD + i] = s->v[i] / M_PER_YD;
		r[XDD + i] = f.acc[i] / M_PER_YD;
		r[TX + i] = s->a[i];
		r[TXD + i] = s->w[i];
		r[TXDD + i] = f.wdot[i];
	}
	r[SPD] = r[SPDREL] = f.speed / MPS_PER_MPH;
	r[SPN] = f.spin / RAD_PER_S_PER_RPM;
	r[CL] = f.cl;
	r[CD] = f.cd;
	r[CM] = f.cm;
	r[SRP] = f.srp;
	r[RE] = f.re;
	r[ELEV] = atan2(s->v[1], sqrt(s->v[0] * s->v[0] + s->v[2] * s->v[2])) * DEG;
}

static Air weather(double tempF, double presInHg, double rh, double altFt, double lat)
{
	Air air;
	double tc = (tempF - 32.0) * 5.0 / 9.0, tk = tc + 273.15, altM = altFt * 0.3048;
	double p = presInHg * 3386.389 * pow(1.0 - 2.25577e-5 * altM, 5.25588);
	double pv = rh / 100.0 * 610.78 * exp(17.27 * tc / (tc + 237.3));
	double s2 = sin(lat / DEG) * sin(lat / DEG), s22 = sin(2 * lat / DEG) * sin(2 * lat / DEG);

	air.rho = (p - pv) / (287.058 * tk) + pv / (461.495 * tk);
	air.mu = 1.458e-6 * pow(tk, 1.5) / (tk + 110.4);
	air.g = 9.780327 * (1 + 0.0053024 * s2 - 0.0000058 * s22) - 3.086e-6 * altM;
	return air;
}

EXPORT void ShotSimTORTELIO(double spd1, double pitchRate1, double elev1, double azim1,
	double yawRate1, double rollRate1, double temp1, double pres1, double rh1, double atl1,
	double lat1, double lon1, struct0_T *outTable, struct1_T trajTable_data[],
	int trajTable_size[2])
{
	double in[12] = { spd1, pitchRate1, elev1, azim1, yawRate1, rollRate1, temp1, pres1, rh1,
		atl1, lat1, lon1 };
	bool valid = spd1 > 0;
	for (int i = 0; i < 12; i++)
		valid = valid && isfinite(in[i]);

	struct1_T *tr = &trajTable_data[0];
	trajTable_size[0] = 1;
	trajTable_size[1] = 1;
	for (int c = 0; c < NCOLS; c++)
		if (tr->col[c] == NULL)
			tr->col[c] = emxInit_real_T();
	memset(outTable, 0, sizeof(*outTable));
	outTable->speed = spd1;
	outTable->angle = elev1;
	outTable->spin = sqrt(pitchRate1 * pitchRate1 + yawRate1 * yawRate1);
	tr->angIX = 0;
	tr->nPts = 0;

	int cap = 0, n = 0;
	double *rows = NULL;
	if (valid) {
		Air air = weather(temp1, pres1, rh1, atl1, lat1);
		double el = elev1 / DEG, az = azim1 / DEG, v0 = spd1 * MPS_PER_MPH;
		double dir[3] = { cos(el) * cos(az), sin(el), cos(el) * sin(az) };
		double side[3] = { -sin(az), 0, cos(az) };
		State s;
		memset(&s, 0, sizeof(s));
		for (int i = 0; i < 3; i++) {
			s.v[i] = v0 * dir[i];
			s.w[i] = (pitchRate1 * side[i] + rollRate1 * dir[i]) * RAD_PER_S_PER_RPM;
		}
		s.w[1] -= yawRate1 * RAD_PER_S_PER_RPM;

		double t = 0;
		for (;;) {
			if (n == cap) {
				cap = cap ? cap * 2 : 1024;
				rows = realloc(rows, sizeof(double) * NCOLS * (size_t)cap);
			}
			row(&air, t, &s, rows + (size_t)n * NCOLS);
			n++;
			if (t >= MAX_TIME || (n > 1 && s.p[1] <= 0))
				break;
			State prev = s;
			rk4(&air, &s, DT);
			t += DT;
			if (s.p[1] < 0) {
				/* land on y = 0 between the two steps */
				double f = prev.p[1] / (prev.p[1] - s.p[1]);
				double *a = (double *)&prev, *b = (double *)&s;
				for (int i = 0; i < 12; i++)
					b[i] = a[i] + f * (b[i] - a[i]);
				s.p[1] = 0;
				t = t - DT + f * DT;
			}
		}
	}

	for (int c = 0; c < NCOLS; c++) {
		emxSetLength_real_T(tr->col[c], n);
		for (int i = 0; i < n; i++)
			tr->col[c]->data[i] = rows[(size_t)i * NCOLS + c];
	}
	tr->nPts = n;

	if (n > 0) {
		const double *last = rows + (size_t)(n - 1) * NCOLS;
		int peak = 0;
		for (int i = 1; i < n; i++)
			if (rows[(size_t)i * NCOLS + Y] > rows[(size_t)peak * NCOLS + Y])
				peak = i;
		double horiz = sqrt(last[XD] * last[XD] + last[ZD] * last[ZD]);

		outTable->carry = last[X];
		outTable->total = last[X];
		outTable->totalUSGA = last[X];
		outTable->devcarry = last[Z];
		outTable->devtotal = last[Z];
		outTable->peaky = rows[(size_t)peak * NCOLS + Y];
		outTable->peakx = rows[(size_t)peak * NCOLS + X];
		outTable->anglecarry = atan2(-last[YD], horiz) * DEG;
		outTable->landAngleX = atan2(-last[YD], last[XD]) * DEG;
		outTable->landAngleZ = atan2(last[ZD], last[XD]) * DEG;
		outTable->icarryout = n;
		outTable->itotalout = n;
		outTable->speedcarry = last[SPD];
		outTable->spincarry = last[SPN];
		outTable->timecarry = last[T];
	}
	free(rows);
}
