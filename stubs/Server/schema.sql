-- Stand-in for the app's backend (the server the app calls through ThinItemManager): its tables.
-- Dates are TEXT 'yyyy-MM-ddTHH:mm:ss' (local time, no zone; date-only values at midnight).
-- Booleans are 0/1 and go out as JSON true/false. Column names are those the app reads.

CREATE TABLE users (
  id_user  INTEGER PRIMARY KEY,
  ten      TEXT,
  ngaytao  TEXT NOT NULL DEFAULT (strftime('%Y-%m-%dT%H:%M:%S', 'now', 'localtime'))
);

CREATE TABLE loaiphuongtien (              -- 1 = motorbike, 2 = car (hard-coded in the app)
  id_loaiphuongtien    INTEGER PRIMARY KEY,
  tenloaiphuongtien_vi TEXT NOT NULL,
  tenloaiphuongtien_en TEXT NOT NULL
);

CREATE TABLE phuongtien (                  -- vehicle
  id_phuongtien           INTEGER PRIMARY KEY AUTOINCREMENT,
  id_user                 INTEGER NOT NULL REFERENCES users(id_user),
  id_loaiphuongtien       INTEGER NOT NULL REFERENCES loaiphuongtien(id_loaiphuongtien),
  ten                     TEXT    NOT NULL DEFAULT '',
  bienso                  TEXT    NOT NULL,
  sotemkiemdinh           TEXT    NOT NULL DEFAULT '',
  sokm                    INTEGER NOT NULL DEFAULT 0,
  sokmtrungbinh1thang     INTEGER NOT NULL DEFAULT 1000 CHECK (sokmtrungbinh1thang > 0),
  sonhienlieutieuhao100km INTEGER NOT NULL DEFAULT 0,      -- thousandths of L/100 km
  tontai                  INTEGER NOT NULL DEFAULT 1,      -- soft delete (code 46)
  ngaytao                 TEXT    NOT NULL
);
CREATE INDEX ix_pt_user ON phuongtien(id_user, tontai);

CREATE TABLE sokm (                        -- odometer log
  id_sokm       INTEGER PRIMARY KEY AUTOINCREMENT,
  id_phuongtien INTEGER NOT NULL REFERENCES phuongtien(id_phuongtien),
  sokm          INTEGER NOT NULL,
  date          TEXT    NOT NULL
);
CREATE INDEX ix_sokm_pt ON sokm(id_phuongtien, date);

CREATE TABLE dangkiem (                    -- registry / inspection records (reference data)
  id_dangkiem               INTEGER PRIMARY KEY AUTOINCREMENT,
  bienso                    TEXT NOT NULL,
  sotemkiemdinh             TEXT NOT NULL,
  nhanhieu TEXT, tenLoaiXe TEXT, sokhung TEXT, somay TEXT, kichthuocbao TEXT, kichthuocthunghang TEXT,
  khoiluongbanthan TEXT, khoiluonghanghoachuyencho TEXT, songuoingoi TEXT, khoiluongtoanbo TEXT,
  sotruc_chieudaicoso TEXT, khoiluongkeotheo TEXT,
  ngaykiemdinh              TEXT NOT NULL,
  donvikiemdinh             TEXT,
  hankiemdinh               TEXT NOT NULL,
  ngaynopphi                TEXT NOT NULL,
  donvithuphi               TEXT,
  sobienlai                 TEXT,
  hannopphi                 TEXT NOT NULL,
  thongbaocoquanchucnang    TEXT NOT NULL DEFAULT '',
  UNIQUE (bienso, sotemkiemdinh)
);

CREATE TABLE loaibaoduong (                -- maintenance type
  id_loaibaoduong   INTEGER PRIMARY KEY,
  id_loaiphuongtien INTEGER NOT NULL REFERENCES loaiphuongtien(id_loaiphuongtien),
  ten_vi            TEXT    NOT NULL,
  ten_en            TEXT    NOT NULL,
  sokm_kyhan        INTEGER NOT NULL CHECK (sokm_kyhan > 0),
  sokm_batdau       INTEGER NOT NULL DEFAULT 0,   -- code 15's edit-form columns
  sokm_ketthuc      INTEGER NOT NULL              -- = sokm_kyhan
);

CREATE TABLE baoduong (                    -- maintenance record of a vehicle
  id_baoduong     INTEGER PRIMARY KEY AUTOINCREMENT,
  id_phuongtien   INTEGER NOT NULL REFERENCES phuongtien(id_phuongtien),
  id_loaibaoduong INTEGER NOT NULL REFERENCES loaibaoduong(id_loaibaoduong),
  thoigianbatdau  TEXT    NOT NULL,
  thoigianketthuc TEXT    NOT NULL,
  sokm_batdau     INTEGER NOT NULL,
  sokm_ketthuc    INTEGER NOT NULL,
  songaycachnhau  INTEGER,
  hoanthanh       INTEGER NOT NULL DEFAULT 0    -- 1 = superseded by a newer record of its type
);
CREATE INDEX ix_bd_pt ON baoduong(id_phuongtien, id_loaibaoduong, hoanthanh);

CREATE TABLE loaichitieu (                 -- expense (chi = 1) / income (chi = 0) category
  id_loaichitieu INTEGER PRIMARY KEY,
  noidung_vi     TEXT    NOT NULL,
  noidung_en     TEXT    NOT NULL,
  chi            INTEGER NOT NULL
);

CREATE TABLE chitieu (                     -- expense / income entry
  id_chitieu     INTEGER PRIMARY KEY AUTOINCREMENT,
  id_loaichitieu INTEGER NOT NULL REFERENCES loaichitieu(id_loaichitieu),
  id_phuongtien  INTEGER NOT NULL REFERENCES phuongtien(id_phuongtien),
  sotien         INTEGER NOT NULL,
  thoigian       TEXT    NOT NULL
);
CREATE INDEX ix_ct_pt ON chitieu(id_phuongtien, thoigian);

CREATE TABLE tinhthanh (id_tinhthanh INTEGER PRIMARY KEY, ten TEXT NOT NULL);
CREATE TABLE quanhuyen (
  id_quanhuyen INTEGER PRIMARY KEY,
  id_tinhthanh INTEGER NOT NULL REFERENCES tinhthanh(id_tinhthanh),
  ten          TEXT NOT NULL
);

CREATE TABLE gara (
  id_gara      INTEGER PRIMARY KEY AUTOINCREMENT,
  ten          TEXT    NOT NULL,
  ghichu       TEXT    NOT NULL DEFAULT '',     -- shown as the address
  sdt1         TEXT    NOT NULL DEFAULT '',
  xephang      INTEGER NOT NULL DEFAULT 0 CHECK (xephang BETWEEN 0 AND 5),
  id_tinhthanh INTEGER REFERENCES tinhthanh(id_tinhthanh),
  id_quanhuyen INTEGER REFERENCES quanhuyen(id_quanhuyen)
);

CREATE TABLE tintuc (                      -- admin news
  id_tintuc INTEGER PRIMARY KEY AUTOINCREMENT,
  tieude    TEXT NOT NULL,
  noidung   TEXT NOT NULL,
  anh       TEXT NOT NULL DEFAULT '',
  time      TEXT NOT NULL
);

CREATE TABLE loaitintuc (                  -- traffic alert types, ids 1..8 fixed
  id_loaitintuc     INTEGER PRIMARY KEY,
  ten_loaitintuc_vi TEXT NOT NULL,
  ten_loaitintuc_en TEXT NOT NULL
);

CREATE TABLE tin_nguoidung (               -- traffic alerts sent by users (code 51)
  id_tin_nguoidung INTEGER PRIMARY KEY AUTOINCREMENT,
  id_loaitintuc    INTEGER NOT NULL REFERENCES loaitintuc(id_loaitintuc),
  id_user          INTEGER REFERENCES users(id_user),
  latitude         REAL    NOT NULL,
  longitude        REAL    NOT NULL,
  diachi           TEXT    NOT NULL DEFAULT '',
  ghichu           TEXT    NOT NULL DEFAULT '',
  date             TEXT    NOT NULL
);
CREATE INDEX ix_tin_date ON tin_nguoidung(date);

CREATE TABLE thongbao (                    -- notification flag (codes 26/27)
  id        INTEGER PRIMARY KEY,
  id_user   INTEGER NOT NULL,
  trangthai INTEGER NOT NULL DEFAULT 1
);
